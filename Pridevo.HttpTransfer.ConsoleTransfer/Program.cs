using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Pridevo.HttpTransfer.Shared;
using Pridevo.HttpTransfer.Shared.DependencyInjection;
using Serilog;

namespace Pridevo.HttpTransfer.ConsoleTransfer;

/// <summary>
/// Runs one transfer configuration, named by its id, for a scheduled task. The exit codes are
/// the ones the GUI's task list explains.
/// </summary>
public static class Program
{
    public const int TransferSuccess = 0;
    public const int TransferFailed = -1;
    public const int ConfigurationError = -2;
    public const int InvalidParameters = -3;

    public static async Task<int> Main(string[] args)
    {
        Log.Logger = new LoggerConfiguration()
            .WriteTo.Console()
            .WriteTo.File(Path.Combine(AppConstants.LogsFolderPath, "console_log.txt"), rollingInterval: RollingInterval.Day)
            .CreateLogger();

        try
        {
            return await RunAsync(args);
        }
        finally
        {
            await Log.CloseAndFlushAsync();
        }
    }

    private static async Task<int> RunAsync(string[] args)
    {
        if (args.Length != 1 || !Guid.TryParse(args[0], out var configId))
        {
            Log.Error("Expected one argument, the id of a transfer configuration, but got: {Arguments}", args);
            return InvalidParameters;
        }

        var services = new ServiceCollection().ConfigureSharedServices().BuildServiceProvider();
        var appConfig = services.GetRequiredService<IAppConfig>();
        try
        {
            await appConfig.InitializeAsync();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to read the configuration file {Path}", AppConstants.ConfigFilePath);
            return ConfigurationError;
        }

        var config = appConfig.TransferConfigs.FirstOrDefault(c => c.Id == configId);
        if (config?.SourceHttpConfig == null || config.DestinationHttpConfig == null)
        {
            Log.Error("No transfer configuration {Id} with a source and a destination in {Path}", configId,
                AppConstants.ConfigFilePath);
            return ConfigurationError;
        }

        var client = services.GetRequiredService<IHttpFileTransferClient>();
        client.HttpInfo += (_, message) => Log.Information(message);
        client.HttpError += (_, error) => Log.Error(error.Item2, "{Answer}", error.Item1);
        try
        {
            await client.TransferAsync(config.SourceHttpConfig.EvaluateUrl(), config.DestinationHttpConfig.EvaluateUrl(),
                config.AttachDestinationContentToForm, CancellationToken.None);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "File transfer failed for config \"{Name}\"", config.Name);
            return TransferFailed;
        }

        Log.Information("File transfer succeeded for config \"{Name}\"", config.Name);
        return TransferSuccess;
    }
}
