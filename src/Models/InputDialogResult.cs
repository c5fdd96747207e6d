/*
 * Pairs a dialog's nullable outcome with the entered text; Success is true only for true.
 */
namespace Pridevo.HttpTransfer.Gui.Models;

public class InputDialogResult
{
    public InputDialogResult(bool? dialogResult, string input)
    {
        DialogResult = dialogResult;
        Input = input;
    }

    public bool? DialogResult { get; }

    public string Input { get; }

    public bool Success => DialogResult is true;
}
