using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace Pridevo.HttpTransfer.Shared.DependencyInjection;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the logger, the configuration file and the transfer client as singletons. Call it
    /// after Log.Logger is configured, since that logger is the one registered.
    /// </summary>
    public static IServiceCollection ConfigureSharedServices(this IServiceCollection services)
    {
        services.AddSingleton(Log.Logger);
        services.AddSingleton<IAppConfig>(new AppConfig(AppConstants.ConfigFilePath));
        services.AddSingleton<IHttpFileTransferClient, HttpFileTransferClient>();
        return services;
    }
}
