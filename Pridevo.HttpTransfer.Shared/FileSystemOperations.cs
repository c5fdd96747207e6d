using System.Diagnostics;
using System.Threading.Tasks;

namespace Pridevo.HttpTransfer.Shared;

public static class FileSystemOperations
{
    /// <summary>
    /// The shell opens a folder in the system's file browser.
    /// </summary>
    public static Task OpenLogsFolderAsync() => Task.Run(() =>
    {
        using var process = Process.Start(new ProcessStartInfo(AppConstants.LogsFolderPath) { UseShellExecute = true });
    });
}
