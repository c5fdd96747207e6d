/*
 * Holds a URL parameter whose value is a named date/time macro, shifted by day, hour and minute
 * offsets and formatted for substitution into the URL. The constructor seeds the default format
 * and checks Value at once, and EvaluateMacro turns the current settings into text.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using Pridevo.HttpTransfer.Gui.Helpers;
using Pridevo.HttpTransfer.Shared.Entities;

namespace Pridevo.HttpTransfer.Gui.ViewModels;

/// <summary>
/// View model object for Date/Time macro query parameter
/// </summary>
public class DateTimeMacroParameterViewModel : BaseParameterViewModel
{
    public DateTimeMacroParameterViewModel(Func<string> getUrlTemplate) : base(getUrlTemplate)
    {
        DateTimeFormat = Shared.AppConstants.DefaultDateTimeFormat;
        // Value is still null at this point, so this records a Required error that stays until a
        // macro name is chosen.
        ValidateProperty(_value, nameof(Value));

        // Copies the shared list of macro names into a collection the view can bind to.
        SupportedDateTimeMacros = new ObservableCollection<string>(
            DateTimeMacroUrlParameter.SupportedDateTimeMacros);
    }

    public ObservableCollection<string> SupportedDateTimeMacros { get; } 

    /// <summary>
    /// The value of the query string parameter
    /// </summary>
    [Required]
    public string Value
    {
        get => _value;
        set => SetProperty(ref _value, value, validate: true);
    }
    private string _value;

    /// <summary>
    /// The date time format to be used for the parameter value
    /// </summary>
    [Required]
    [CustomValidation(typeof(DateTimeParameterViewModel), nameof(ValidateDateFormat))]
    public string DateTimeFormat
    {
        get => _dateTimeFormat;
        set => SetProperty(ref _dateTimeFormat, value, validate: true);
    }
    private string _dateTimeFormat;

    /// <summary>
    /// Offsets may be negative to move back in time; EvaluateMacro adds days first, then hours,
    /// then minutes.
    /// </summary>
    [Required]
    public int DaysOffset
    {
        get => _daysOffset;
        set => SetProperty(ref _daysOffset, value, validate: true);
    }
    private int _daysOffset;

    [Required]
    public int HoursOffset
    {
        get => _hoursOffset;
        set => SetProperty(ref _hoursOffset, value, validate: true);
    }
    private int _hoursOffset;

    [Required]
    public int MinutesOffset
    {
        get => _minutesOffset;
        set => SetProperty(ref _minutesOffset, value, validate: true);
    }
    private int _minutesOffset;

    public static ValidationResult? ValidateDateFormat(string dateFormat, ValidationContext context)
    {
        return DateFormatValidator.IsValidDateFormat(dateFormat)
            ? ValidationResult.Success
            : new ValidationResult("Date format is invalid. Example of valid format: \"MM-dd-yyyy\"");
    }

    /// <summary>
    /// Picks the clock by exact, case-sensitive match on Value, applies the offsets, then formats
    /// the result with DateTimeFormat. For example, at 23:30 local time with "Date Local",
    /// DaysOffset -1 and HoursOffset 2, the time moves back a day and then forward two hours,
    /// landing on 01:30 of the current day.
    /// </summary>
    public string EvaluateMacro()
    {
        string replacement;
        switch (Value)
        {
            case "Date Local":
                replacement = DateTime.Now.AddDays(DaysOffset).AddHours(HoursOffset).AddMinutes(MinutesOffset).ToString(DateTimeFormat);
                break;
            case "Date Universal":
                replacement = DateTime.UtcNow.AddDays(DaysOffset).AddHours(HoursOffset).AddMinutes(MinutesOffset).ToString(DateTimeFormat);
                break;
            // Any other Value, including null, yields an empty string rather than an error.
            default:
                replacement = string.Empty;
                break;
        }

        return replacement;
    }
}
