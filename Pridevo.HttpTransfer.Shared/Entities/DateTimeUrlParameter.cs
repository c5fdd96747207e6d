namespace Pridevo.HttpTransfer.Shared.Entities;

/// <summary>
/// A fixed date; Value holds it as text in its DateTimeFormat.
/// </summary>
public class DateTimeUrlParameter
{
    public string Name { get; set; } = string.Empty;

    public string Value { get; set; } = string.Empty;

    public string DateTimeFormat { get; set; } = string.Empty;
}
