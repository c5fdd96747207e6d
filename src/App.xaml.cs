/*
 * Prepares the WPF application at startup: it sets up a daily rolling file log, makes controls use
 * the current culture, installs handlers for unhandled exceptions and builds the dependency
 * injection container behind Ioc.Default. The logger is set up first so the exception handlers can
 * write to it. The container is ready before base.OnStartup raises the Startup event. OnExit
 * flushes the log.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using Pridevo.HttpTransfer.Gui.Services;
using Pridevo.HttpTransfer.Gui.ViewModels;
using Pridevo.HttpTransfer.Gui.ViewModels.TransferSettings;
using Pridevo.HttpTransfer.Shared;
using Pridevo.HttpTransfer.Shared.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Serilog;

namespace Pridevo.HttpTransfer.Gui;

public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        ConfigureLogger();
        SetControlsDefaultCulture();
        SetupExceptionHandlers();
        ConfigureServices();

        base.OnStartup(e);
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // Writes any log events still buffered before the process ends.
        Log.CloseAndFlush();
        base.OnExit(e);
    }

    private static void ConfigureLogger()
    {
        var logFilePath = Path.Combine(AppConstants.LogsFolderPath, "gui_log.txt");
        Log.Logger = new LoggerConfiguration().WriteTo
            .File(logFilePath, rollingInterval: RollingInterval.Day).CreateLogger();
    }

    private static void SetControlsDefaultCulture()
    {
        // WPF elements default to en-US whatever the system culture is, so bindings would format
        // numbers and dates that way; this changes the default for every element.
        FrameworkElement.LanguageProperty.OverrideMetadata
        (
            typeof(FrameworkElement),
            new FrameworkPropertyMetadata
                (XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag))
        );
        // Text elements such as Run derive from FrameworkContentElement rather than
        // FrameworkElement, so they need their own override.
        FrameworkContentElement.LanguageProperty.OverrideMetadata
        (
            typeof(System.Windows.Documents.TextElement),
            new FrameworkPropertyMetadata
                (XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag))
        );
    }

    private static void SetupExceptionHandlers()
    {
        // Shows the error, but the runtime still ends the process after this handler.
        AppDomain.CurrentDomain.UnhandledException +=
            (_, a) => HandleException((Exception)a.ExceptionObject);
        Current.DispatcherUnhandledException += (_, a) =>
        {
            HandleException(a.Exception);
            // Keeps the dispatcher running; HandleException decides whether the app exits.
            a.Handled = true;
        };
        TaskScheduler.UnobservedTaskException += (_, a) =>
        {
            // Task exceptions are reported off the UI thread, so the message box runs on the
            // dispatcher; GetBaseException unwraps the AggregateException.
            Current.Dispatcher!.Invoke(() => { HandleException(a.Exception!.GetBaseException()); });

            a.SetObserved();
        };
    }

    private static void HandleException(Exception exception)
    {
        Log.Fatal(exception, "Unhandled Exception");
        MessageBox.Show(exception.Message, "Unhandled Exception", MessageBoxButton.OK, MessageBoxImage.Error);
        // With no loaded main window there is no usable UI to return to, so the process exits with
        // -1.
        if (Current.MainWindow == null || !Current.MainWindow.IsLoaded)
            Environment.Exit(-1);
    }

    private static void ConfigureServices()
    {
        // nuget: Microsoft.Extensions.DependencyInjection
        var serviceCollection = new ServiceCollection();

        // shared
        serviceCollection.ConfigureSharedServices();

        // Common
        serviceCollection.AddSingleton<IMessenger, WeakReferenceMessenger>();
        serviceCollection.AddSingleton<IDialogService, DialogService>();

        // Views
        serviceCollection.AddTransient<MainViewModel>();
        // Transient, so each resolution gets a new view model, while the singletons above are
        // shared.
        serviceCollection.AddTransient<ManualTransferViewModel>();
        serviceCollection.AddTransient<ScheduledTransferViewModel>();
        serviceCollection.AddTransient<TransferSettingsViewModel>();

        // Transfer Settings Views
        serviceCollection.AddTransient<HttpConfigViewModel>();

        var serviceProvider = serviceCollection.BuildServiceProvider();
        // Ioc.Default can be configured only once; a second call throws.
        Ioc.Default.ConfigureServices(serviceProvider);
    }
}
