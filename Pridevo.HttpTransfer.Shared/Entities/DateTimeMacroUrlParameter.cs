using System;

namespace Pridevo.HttpTransfer.Shared.Entities;

/// <summary>
/// A date taken from the clock when the URL is evaluated; Value names the macro.
/// </summary>
public class DateTimeMacroUrlParameter
{
    public static readonly string[] SupportedDateTimeMacros = { "Date Local", "Date Universal" };

    public string Name { get; set; } = string.Empty;

    public string Value { get; set; } = string.Empty;

    public string DateTimeFormat { get; set; } = string.Empty;

    public int DaysOffset { get; set; }

    public int HoursOffset { get; set; }

    public int MinutesOffset { get; set; }

    /// <summary>
    /// Offsets are applied as days, then hours, then minutes; an unknown macro gives an empty
    /// string.
    /// </summary>
    internal string Evaluate()
    {
        DateTime now;
        switch (Value)
        {
            case "Date Local":
                now = DateTime.Now;
                break;
            case "Date Universal":
                now = DateTime.UtcNow;
                break;
            default:
                return string.Empty;
        }

        return now.AddDays(DaysOffset).AddHours(HoursOffset).AddMinutes(MinutesOffset).ToString(DateTimeFormat);
    }
}
