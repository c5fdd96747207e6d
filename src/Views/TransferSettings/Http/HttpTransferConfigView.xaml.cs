using System.Windows.Controls;

namespace Pridevo.HttpTransfer.Gui.Views.TransferSettings.Http;

/// <summary>
/// Interaction logic for HttpTransferConfigView.xaml
/// </summary>
public partial class HttpTransferConfigView : UserControl
{
    public HttpTransferConfigView()
    {
        // Loads the XAML markup; named elements are null until this runs.
        InitializeComponent();
    }
}
