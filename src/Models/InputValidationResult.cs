/*
 * Immutable validation outcome built only through its two factories. Success gives a valid result
 * with an empty message, and Failure gives an invalid one carrying the error. Success builds a new
 * instance on each read.
 */
namespace Pridevo.HttpTransfer.Gui.Models;

public class InputValidationResult
{
    private InputValidationResult(
        bool isValid,
        string message)
    {
        IsValid = isValid;
        Message = message;
    }

    public static InputValidationResult Success => new InputValidationResult(true, string.Empty);

    public static InputValidationResult Failure(string error) => new InputValidationResult(false, error);

    public bool IsValid { get; }

    public string Message { get; }
}
