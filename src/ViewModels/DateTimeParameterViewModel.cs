using System;
using System.ComponentModel.DataAnnotations;
using Pridevo.HttpTransfer.Gui.Helpers;
using Pridevo.HttpTransfer.Shared;

namespace Pridevo.HttpTransfer.Gui.ViewModels;

/// <summary>
/// View model object for Date/Time query parameter
/// </summary>
public class DateTimeParameterViewModel : BaseParameterViewModel
{
    public DateTimeParameterViewModel(Func<string> getUrlTemplate) : base(getUrlTemplate)
    {
        DateTimeFormat = AppConstants.DefaultDateTimeFormat;
        // Value starts null, so the Required check flags it straight away.
        ValidateProperty(_value, nameof(Value));
    }

    /// <summary>
    /// The value of the query string parameter
    /// </summary>
    [Required]
    public virtual DateTime? Value
    {
        get => _value;
        set => SetProperty(ref _value, value, validate: true);
    }
    private DateTime? _value;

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

    public static ValidationResult? ValidateDateFormat(string dateFormat, ValidationContext context)
    {
        return DateFormatValidator.IsValidDateFormat(dateFormat)
            ? ValidationResult.Success
            : new ValidationResult("Date format is invalid. Example of valid format: \"MM-dd-yyyy\"");
    }

    /// <summary>
    /// Gets the string value of <see cref="Value"/> property
    /// </summary>
    /// <returns>String <see cref="Value"/></returns>
    public virtual string? GetValueAsString()
    {
        // Returns null when no date is set rather than formatting a default.
        return Value?.ToString(_dateTimeFormat);
    }
}
