/*
 * Code-behind for the transfer settings view, which only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Pridevo.HttpTransfer.Gui.ViewModels;

namespace Pridevo.HttpTransfer.Gui.Views;

/// <summary>
/// Interaction logic for TransferSettingsView.xaml
/// </summary>
public partial class TransferSettingsView : UserControl
{
    public TransferSettingsView()
    {
        InitializeComponent();
    }
}
