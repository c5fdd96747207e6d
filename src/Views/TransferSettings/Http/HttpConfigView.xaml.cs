using System.Windows;
using System.Windows.Controls;
using Pridevo.HttpTransfer.Gui.ViewModels;

namespace Pridevo.HttpTransfer.Gui.Views.TransferSettings.Http;

/// <summary>
/// Interaction logic for HttpConfigView.xaml
/// </summary>
public partial class HttpConfigView : UserControl
{
    public HttpConfigView()
    {
        // Loads the XAML markup; named elements are null until this runs.
        InitializeComponent();
    }

    /// <summary>
    /// Hands the name box's SelectionChanged to its parameter's command, in place of an event
    /// trigger behaviour.
    /// </summary>
    private void OnNameSelectionChanged(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { DataContext: BaseParameterViewModel parameter })
        {
            parameter.NameSelectionChangedCommand.Execute(e);
        }
    }
}
