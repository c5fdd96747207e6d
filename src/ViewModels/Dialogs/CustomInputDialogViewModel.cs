/*
 * Backs the custom input dialog. Input is checked by [Required] and by ValidateInput, which
 * forwards the text to the validator the caller supplied. CanPressOk is raised after every input
 * change, because it depends on the text and on the error state. SetDialogResult records the
 * outcome together with the current text.
 */
using System.ComponentModel.DataAnnotations;
using Pridevo.HttpTransfer.Gui.Models;

namespace Pridevo.HttpTransfer.Gui.ViewModels.Dialogs;
using System;

public class CustomInputDialogViewModel : BaseViewModel
{
    private readonly Func<string, InputValidationResult> _validator;

    private string _input;

    public CustomInputDialogViewModel()
    {
        DesignerHelper.ThrowIfNotInDesignMode();

        DialogBody = "Design mode";
    }

    public CustomInputDialogViewModel(
        string dialogBody,
        Func<string, InputValidationResult> validator)
    {
        DialogBody = dialogBody;

        _validator = validator;
        _input = string.Empty;

        // Raised once at start so the OK button begins disabled for the empty input.
        OnPropertyChanged(nameof(CanPressOk));
    }

    public string DialogBody { get; }

    public InputDialogResult? InputDialogResult { get; private set; }

    [Required]
    [CustomValidation(typeof(CustomInputDialogViewModel), nameof(ValidateInput))]
    public string Input
    {
        get => _input;
        set
        {
            // The true argument validates on every set, so errors are updated before CanPressOk is
            // re-raised.
            SetProperty(ref _input, value, true);
            OnPropertyChanged(nameof(CanPressOk));
        }
    }

    /// <summary>
    /// Whitespace-only input such as "  " keeps OK disabled even if the validator would accept it.
    /// </summary>
    public bool CanPressOk => !string.IsNullOrWhiteSpace(_input) && NoErrors;

    /// <summary>
    /// Static so [CustomValidation] can call it; it reaches the instance through
    /// context.ObjectInstance. For example, Failure("Name taken") becomes a ValidationResult with
    /// that message.
    /// </summary>
    public static ValidationResult? ValidateInput(string input, ValidationContext context)
    {
        var dialogViewModel = (CustomInputDialogViewModel)context.ObjectInstance;

        var validationResult = dialogViewModel._validator(input);

        if (!validationResult.IsValid)
        {
            return new ValidationResult(validationResult.Message);
        }

        return ValidationResult.Success;
    }

    public void SetDialogResult(bool? dialogResult)
    {
        // The text is captured for every outcome, including cancel or null.
        InputDialogResult = new InputDialogResult(dialogResult, _input);
    }
}
