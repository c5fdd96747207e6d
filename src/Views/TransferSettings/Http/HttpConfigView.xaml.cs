using System.Windows.Controls;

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
}
