using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Pridevo.HttpTransfer.Gui.ViewModels;

/// <summary>
/// Base view model object for adding URL parameter, e.g. query params, route params
/// </summary>
public abstract class BaseParameterViewModel : BaseViewModel
{
    protected BaseParameterViewModel(Func<string> getUrlTemplate)
    {
        GetUrlTemplate = getUrlTemplate;

        DeleteCommand = new RelayCommand(OnDelete);
        NameSelectionChangedCommand = new RelayCommand<RoutedEventArgs?>(OnNameSelectionChanged);

        // Validating on construction makes errors show before the user types anything.
        ValidateAllProperties();
        ValidateProperty(_name, nameof(Name));
    }

    /// <summary>
    /// Name of the parameter in the URL, e.g. route parameter name,
    /// or query parameter name in the query string
    /// </summary>
    [Required]
    [CustomValidation(typeof(BaseParameterViewModel), nameof(ValidateQueryParameterName))]
    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value, validate: true);
    }
    /// <summary>
    /// Starts as "{}", which fails the length rule, so a new parameter is invalid until named.
    /// </summary>
    private string _name = "{}";

    /// <summary>
    /// Returns the URL template of which this parameter exists in
    /// </summary>
    public Func<string> GetUrlTemplate { get; }

    /// <summary>
    /// The URL template is read at validation time, so a changed URL needs Validate to be called
    /// again to refresh the result.
    /// </summary>
    public static ValidationResult? ValidateQueryParameterName(string queryParameterName, ValidationContext context)
    {
        var urlTemplate = ((BaseParameterViewModel)context.ObjectInstance).GetUrlTemplate();
        if (string.IsNullOrWhiteSpace(urlTemplate))
            return new ValidationResult("URL is empty, failed to map parameter to placeholders in URL");
        if (!queryParameterName.StartsWith('{') || !queryParameterName.EndsWith('}'))
            return new ValidationResult("Name is invalid, must start with { and end with }, for example: {date}");
        // After the brace check this rejects "{}" and the single "{" or "}".
        if (queryParameterName.Length <= 2)
            return new ValidationResult("Please provide an alphanumeric name between the { and }");
        if (!queryParameterName[1..^1].All(char.IsLetterOrDigit))
            return new ValidationResult("Name can only contain alphanumeric characters");

        // Case-sensitive substring match; "{date}" matches only that exact placeholder in the URL.
        return urlTemplate.Contains(queryParameterName)
            ? ValidationResult.Success
            : new ValidationResult("Parameter " + queryParameterName + " does not exist in URL! Note that parameters are case sensitive");
    }

    /// <summary>
    /// Fired when user changes name selection in the text box
    /// </summary>
    public RelayCommand<RoutedEventArgs?> NameSelectionChangedCommand { get; }

    /// <summary>
    /// Keeps the braces in place and holds the caret between them while the user edits.
    /// </summary>
    private static void OnNameSelectionChanged(RoutedEventArgs? args)
    {
        if (args?.OriginalSource is not TextBox textBox)
            return;

        if (!textBox.Text.StartsWith("{"))
            textBox.Text = textBox.Text.Insert(0, "{");

        if (!textBox.Text.EndsWith("}"))
        {
            textBox.Text = textBox.Text.Insert(textBox.Text.Length, "}");
            // The caret is moved to just before the appended closing brace, so typing continues
            // inside it.
            textBox.CaretIndex = textBox.Text.Length - 1;
        }

        if (textBox.CaretIndex < 1)
        {
            textBox.CaretIndex = 1;
            return;
        }

        // Stops the caret from sitting after the closing brace.
        if (textBox.CaretIndex >= textBox.Text.Length)
        {
            textBox.CaretIndex = textBox.Text.Length - 1;
        }
    }

    /// <summary>
    /// Event handler designed for parent view model to handle when
    /// user requests this view model be deleted; could be used for cleanup
    /// within the parent view model
    /// </summary>
    public event EventHandler? RequestDelete;

    /// <summary>
    /// Command for requesting this view model be deleted
    /// </summary>
    public RelayCommand DeleteCommand { get; }

    private void OnDelete()
    {
        RequestDelete?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Request the Name property to be validated, i.e. verifying there is a matching parameter within the URL
    /// </summary>
    public void Validate()
    {
        ValidateProperty(_name, nameof(Name));
    }
}
