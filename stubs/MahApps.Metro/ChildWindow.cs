// Stand-in for MahApps.Metro.SimpleChildWindow: the child is shown in a window of its own over
// the owner, which closes only through ChildWindow.Close.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.SimpleChildWindow;

public class ChildWindow : ContentControl
{
    public bool IsModal { get; set; }

    public string? Title { get; set; }

    internal event Action<object?>? CloseRequested;

    public void Close(object? result) => CloseRequested?.Invoke(result);
}

public static class ChildWindowManager
{
    public enum OverlayFillBehavior
    {
        WindowContent,
        FullWindow,
    }

    /// <summary>
    /// Completes with the value that the child's Close was given. The overlay behaviour is not
    /// drawn by this stand-in.
    /// </summary>
    public static Task<TResult> ShowChildWindowAsync<TResult>(this Window window, ChildWindow dialog,
        OverlayFillBehavior overlayFillBehavior)
    {
        var completion = new TaskCompletionSource<TResult>();
        var closedByChild = false;
        object? result = null;
        var host = new Window
        {
            Owner = window,
            Title = dialog.Title,
            Content = dialog,
            SizeToContent = SizeToContent.WidthAndHeight,
            ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
        };

        dialog.CloseRequested += value =>
        {
            closedByChild = true;
            result = value;
            host.Close();
        };
        // The caller reads the result the child hands back, so no other way out is left open.
        host.Closing += (_, e) => e.Cancel = !closedByChild;
        host.Closed += (_, _) => completion.SetResult((TResult)result!);

        if (dialog.IsModal)
        {
            host.ShowDialog();
        }
        else
        {
            host.Show();
        }

        return completion.Task;
    }
}
