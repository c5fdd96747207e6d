using System;
using System.IO;

namespace Pridevo.HttpTransfer.Shared;

/// <summary>
/// Every path is beside the executables: the GUI's output also carries the console program, so
/// the GUI, the scheduled tasks it creates and the console program share one configuration file
/// and one logs folder.
/// </summary>
public static class AppConstants
{
    public static string LogsFolderPath { get; } = Path.Combine(AppContext.BaseDirectory, "logs");

    public static string ConfigFilePath { get; } = Path.Combine(AppContext.BaseDirectory, "transfer_config.json");

    public const string DefaultDateTimeFormat = "yyyy-MM-dd";

    /// <summary>
    /// A scheduled task is named by this prefix followed by its configuration id.
    /// </summary>
    public const string TaskNamePrefix = "HttpTransfer_";

    public static string ConsoleTransferWorkingDir { get; } = AppContext.BaseDirectory;

    /// <summary>
    /// The console program's apphost, which has no extension off Windows.
    /// </summary>
    public static string ConsoleTransferConsoleExe { get; } = Path.Combine(AppContext.BaseDirectory,
        OperatingSystem.IsWindows() ? "HttpTransfer.ConsoleTransfer.exe" : "HttpTransfer.ConsoleTransfer");
}
