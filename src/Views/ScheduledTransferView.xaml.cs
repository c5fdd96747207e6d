/*
 * Code-behind for the scheduled transfer view, with typed access to its view model.
 */
using System.Windows.Controls;
using Pridevo.HttpTransfer.Gui.ViewModels;

namespace Pridevo.HttpTransfer.Gui.Views;

/// <summary>
/// Interaction logic for ScheduledTransferView.xaml
/// </summary>
public partial class ScheduledTransferView : UserControl
{
    public ScheduledTransferView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Throws InvalidCastException if DataContext holds another type; null stays null.
    /// </summary>
    public ScheduledTransferViewModel ViewModel => (ScheduledTransferViewModel)DataContext;
}
