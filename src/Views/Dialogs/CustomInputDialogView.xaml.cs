/*
 * Child window that hands the user's choice back through its view model: each button stores a
 * result there, then closes with the view model's result.
 */
using System.Windows;
using Pridevo.HttpTransfer.Gui.ViewModels.Dialogs;
using MahApps.Metro.SimpleChildWindow;

namespace Pridevo.HttpTransfer.Gui.Views.Dialogs;

/// <summary>
/// Interaction logic for CustomInputDialog.xaml
/// </summary>
public partial class CustomInputDialogView : ChildWindow
{

    public CustomInputDialogView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Direct cast, so a DataContext of another type throws when a button handler reads it.
    /// </summary>
    public CustomInputDialogViewModel ViewModel => (CustomInputDialogViewModel)DataContext;

    private void OnCancel(object sender, RoutedEventArgs e)
    {
        // Cancel passes null rather than false.
        ViewModel.SetDialogResult(null);
        Close(ViewModel.InputDialogResult);
    }

    private void OnOk(object sender, RoutedEventArgs e)
    {
        ViewModel.SetDialogResult(true);
        Close(ViewModel.InputDialogResult);
    }
}
