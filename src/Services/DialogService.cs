/*
 * Shows MahApps dialogs over the application's main window, which must be a MetroWindow when the
 * service is built. The message and confirm methods all call DialogManager.ShowMessageAsync with
 * animations off and differ only in button style and labels. ShowInputAsync opens a modal custom
 * child window whose view model holds the caller's validator. While that window is open, the main
 * window's content is disabled.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Pridevo.HttpTransfer.Gui.ViewModels.Dialogs;
using Pridevo.HttpTransfer.Gui.Views.Dialogs;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.SimpleChildWindow;

namespace Pridevo.HttpTransfer.Gui.Services;

using Models;

public interface IDialogService
{
    Task<MessageDialogResult> ShowMessageAsync(string title, string message);

    Task<MessageDialogResult> ShowConfirmAsync(
        string title,
        string message,
        string affirmativeButtonText,
        string negativeButtonText);

    Task<MessageDialogResult> ShowConfirmAsync(
        string title,
        string message,
        string affirmativeButtonText,
        string negativeButtonText,
        string firstAuxiliaryButtonText);

    /// <summary>
    /// The validator gets the current input text; a Failure message is shown as the input's
    /// validation error.
    /// </summary>
    Task<InputDialogResult> ShowInputAsync(
        string title,
        string message,
        Func<string, InputValidationResult> validator);
}


public class DialogService : IDialogService
{
    private readonly MetroWindow _mainWindow;

    public DialogService()
    {
        // Reads MainWindow only once, so the service must be created after the main window is
        // assigned; otherwise it throws.
        if (Application.Current.MainWindow is not MetroWindow dialogWindow)
        {
            throw new InvalidOperationException("MainWindow must inherit from MetroWindow");
        }

        _mainWindow = dialogWindow;
    }

    public async Task<MessageDialogResult> ShowMessageAsync(string title, string message)
    {
        var settings = new MetroDialogSettings
        {
            AnimateShow = false,
            AnimateHide = false,
        };

        // With the Affirmative style the only button resolves to MessageDialogResult.Affirmative.
        return await DialogManager.ShowMessageAsync(_mainWindow, title, message, MessageDialogStyle.Affirmative, settings);
    }

    public async Task<MessageDialogResult> ShowConfirmAsync(string title, string message, string affirmativeButtonText, string negativeButtonText)
    {
        var settings = new MetroDialogSettings
        {
            AffirmativeButtonText = affirmativeButtonText,
            NegativeButtonText = negativeButtonText,

            AnimateShow = false,
            AnimateHide = false,
        };

        // Resolves to Affirmative or Negative depending on the button pressed.
        return await DialogManager.ShowMessageAsync(_mainWindow, title, message, MessageDialogStyle.AffirmativeAndNegative, settings);
    }

    public async Task<MessageDialogResult> ShowConfirmAsync(string title, string message, string affirmativeButtonText, string negativeButtonText, string firstAuxiliaryButtonText)
    {
        var settings = new MetroDialogSettings
        {
            AffirmativeButtonText = affirmativeButtonText,
            NegativeButtonText = negativeButtonText,
            FirstAuxiliaryButtonText = firstAuxiliaryButtonText,

            AnimateShow = false,
            AnimateHide = false,
        };

        // The third button resolves to MessageDialogResult.FirstAuxiliary.
        return await DialogManager.ShowMessageAsync(_mainWindow, title, message, MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary, settings);
    }

    public async Task<InputDialogResult> ShowInputAsync(
        string title,
        string message,
        Func<string, InputValidationResult> validator)
    {
        try
        {
            // Disabled before the dialog appears so the content underneath can't be used while the
            // input is pending.
            ToggleMainWindowContentEnabled(false);

            var viewModel = new CustomInputDialogViewModel(message, validator);
            var dialog = new CustomInputDialogView
            {
                IsModal = true,
                Title = title,
                DataContext = viewModel
            };

            // Resolves with the InputDialogResult the child window passes when it closes.
            return await _mainWindow.ShowChildWindowAsync<InputDialogResult>(dialog, ChildWindowManager.OverlayFillBehavior.FullWindow);
        }
        finally
        {
            // Runs in finally so the content is re-enabled even when showing the dialog throws.
            ToggleMainWindowContentEnabled(true);
        }
    }

    /// <summary>
    /// Does nothing when the window's content is not a UIElement.
    /// </summary>
    private void ToggleMainWindowContentEnabled(bool enable)
    {
        if (_mainWindow.Content is UIElement content)
        {
            content.IsEnabled = enable;
        }
    }
}
