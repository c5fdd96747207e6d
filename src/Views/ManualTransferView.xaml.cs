/*
 * Whenever a ManualTransferViewModel becomes the data context, this view clears the rich text log
 * and gives the view model a logger that writes into it. Its scroll handler keeps the log pinned
 * to the bottom only while the user stays there.
 */
namespace Pridevo.HttpTransfer.Gui.Views
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using ViewModels;
  using Pridevo.HttpTransfer.Gui.Helpers;

  /// <summary>
  /// Interaction logic for ManualTransferView.xaml
  /// </summary>
  public partial class ManualTransferView : UserControl
  {

    private bool _autoScrollLogTextBox = true;

    public ManualTransferView()
    {
      this.DataContextChanged += (_, args) =>
      {
        if (args.NewValue is ManualTransferViewModel vm)
        {
          RichLogTextBox.Document.Blocks.Clear();
          vm.GuiLogger = new RichTextBoxLogger(RichLogTextBox);
        }
      };
      
      this.InitializeComponent();
    }

    public ManualTransferViewModel ViewModel => (ManualTransferViewModel)this.DataContext;


    private void RichTextBox_OnScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      if (e.OriginalSource is ScrollViewer scroll)
      {
        // With no content growth the scroll came from the user, so auto-scroll stays on only
        // within 0.1 of the bottom.
        if (e.ExtentHeightChange == 0)
          _autoScrollLogTextBox = Math.Abs(scroll.VerticalOffset - scroll.ScrollableHeight) < 0.1;
        
        // New content while auto-scrolling snaps the view to the end.
        if (_autoScrollLogTextBox && e.ExtentHeightChange != 0)
          scroll.ScrollToBottom();
      }
    }

    private void Button_OnClearLog(object sender, RoutedEventArgs e)
    {
      RichLogTextBox.Document.Blocks.Clear();
    }
  }
}
