using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Threading;
using MiviDex.Common.Abstractions;
using MiviDex.Common.Config;
using MiviDex.GameLib.Ingame;
using MiviDex.Host.Abstractions;
using MiviDex.Host.Config;
using MiviDex.Host.Extensions;
using MiviDex.Host.Services;
using MiviDex.Interface.Services;
using MiviDex.Interface.Services.WpfAbstractions;
using MiviDex.Interface.ViewModels.Windows;
using MiviDex.Interface.Views.Windows;
using MiviDex.Web;
using MiviDex.Web.Config;
using MiviDex.Web.Services;
using MiviDex.Web.Services.Login;
using MiviDex.Web.Services.Telemetry;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Serilog;
using Velopack;

namespace MiviDex.Interface;

/// <summary>
/// The WPF program. It builds the generic host with every service of the back end
/// (<see cref="HostServiceExtensions.AddHostServices"/>), the shell's windows and its startup flow:
/// the startup window and sign-in first, then <see cref="ApplicationHostService"/> starts the app
/// and shows the main window. The host stops when the main window closes.
/// Arguments: --mode Broadcast|Server|Local|Replay (default Broadcast).
/// </summary>
public partial class App : Application
{
    private static IHost? _host;
    private static bool _stopping;

    /// <summary>
    /// The UI thread's context, for code that posts work back to it.
    /// </summary>
    public static SynchronizationContext MainThreadContext { get; private set; } = null!;

    /// <summary>
    /// Runs the action on the UI thread and waits for it; on the UI thread it runs at once.
    /// </summary>
    public static void RunOnMainThread(Action action)
    {
        var dispatcher = Current?.Dispatcher;
        if (dispatcher == null || dispatcher.CheckAccess())
        {
            action();
            return;
        }

        dispatcher.Invoke(action);
    }

    public static Task RunOnMainThreadAsync(Action action)
    {
        var dispatcher = Current?.Dispatcher;
        if (dispatcher == null || dispatcher.CheckAccess())
        {
            action();
            return Task.CompletedTask;
        }

        return dispatcher.InvokeAsync(action).Task;
    }

    /// <summary>
    /// The host's service, or null when it is not registered or the host is not built.
    /// </summary>
    public static T? GetService<T>() where T : class => _host?.Services.GetService<T>();

    public static bool TryGetService<T>([NotNullWhen(true)] out T? service) where T : class
    {
        service = GetService<T>();
        return service != null;
    }

    /// <summary>
    /// Stops the host once, then writes the window placements the windows left while closing.
    /// </summary>
    public static async Task StopHostAsync()
    {
        var host = _host;
        if (host == null || _stopping) return;
        _stopping = true;
        // The socket servers close with the host; no new socket may open meanwhile.
        MiviDex.Web.Startup.StopAcceptingWebSocketConnections();

        try
        {
            await host.StopAsync(TimeSpan.FromSeconds(10));
        }
        finally
        {
            if (host.Services.GetService<WindowCache>() is { } windowCache)
            {
                ConfigUtils.SaveConfig(windowCache);
            }

            host.Dispose();
            _host = null;
        }
    }

    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        MainThreadContext = SynchronizationContext.Current ?? new DispatcherSynchronizationContext(Dispatcher);
        WebAppGlobals.MainThreadContext = MainThreadContext;

        try
        {
            _host = BuildHost(e.Args);
            _host.Services.GetRequiredService<IMachineInfoProvider>().LogMachineInformation(_host.Services.GetRequiredService<ILogger<App>>());
            await _host.StartAsync();
        }
        catch (Exception ex)
        {
            MessageBox.Show($"MiviDex could not start:\n{ex.Message}", "MiviDex", MessageBoxButton.OK, MessageBoxImage.Error);
            Shutdown(1);
        }
    }

    /// <summary>
    /// Reached without the main window's own stop when the last window closes before sign-in.
    /// The wait is bounded, since services that stop through the UI thread cannot reach it here.
    /// </summary>
    protected override void OnExit(ExitEventArgs e)
    {
        Task.Run(StopHostAsync).Wait(TimeSpan.FromSeconds(10));
        base.OnExit(e);
    }

    private static IHost BuildHost(string[] args)
    {
        // Velopack's start hooks run first and set the locator the update services read.
        VelopackApp.Build().Run();
        LastChanceCrashLogger.Install();
        var builder = Microsoft.Extensions.Hosting.Host.CreateApplicationBuilder(args);
        // This run's log file, of the kind that file cleanup, bug reports and crash reports read.
        Log.Logger = new LoggerConfiguration().MinimumLevel.Is(ConfigUtils.LoadConfig<AppConfig>().LogLevel)
            .WriteTo.File(Path.Combine(ConfigUtils.LogPath, $"log-{DateTime.Now:yyyy-MM-dd-HH-mm-ss}.txt"), hooks: new LogFileHook())
            .CreateLogger();
        builder.Logging.AddSerilog();
        var mode = builder.Configuration.GetValue("mode", ServerMode.Broadcast);
        WebAppGlobals.Port = (uint)ConfigUtils.LoadConfig<AppConfig>().Port;
        var services = builder.Services;

        // Ahead of the back end: the runtime is installed before any other hosted service starts,
        // and AddHostServices keeps an exception handler registered before it.
        services.AddHostedService<WebView2InstallerService>();
        services.AddSingleton<IExceptionHandler>(sp => new WpfExceptionHandler(
            ex => sp.GetRequiredService<CrashReportGenerator>().HandleException(ex, null),
            sp.GetRequiredService<ILogger<WpfExceptionHandler>>()));

        services.AddHostServices(mode);
        services.AddAppStartup<ApplicationHostService>();
        services.AddSingleton<IAppLifecycleEvents>(sp => sp.GetRequiredService<ApplicationHostService>());

        services.AddSingleton<IWindowService, WindowManager>();
        services.AddSingleton<ILoginUIProvider>(sp => new HostLoginUIProvider(
            sp.GetRequiredService<ILogger<HostLoginUIProvider>>(), sp.GetRequiredService<IWindowService>(), "webui/login"));
        services.AddSingleton<IFolderPickerService, WpfFolderPickerService>();
        services.AddSingleton<IDiscordAuthService, DiscordAuthService>();
        services.AddSingleton<IPortConflictHandler, WpfPortConflictHandler>();
        services.AddSingleton<IMachineInfoProvider, WpfMachineInfoProvider>();
        services.AddSingleton<WebView2EnvironmentService>();
        services.AddSingleton(sp => TelemetryClientFactory.Create(sp, "league-broadcast", TelemetryClientFactory.LeagueBroadcastAppKey));
        services.AddHostedService<InterfaceTelemetryService>();

        services.AddSingleton<MainWindowViewModel>();
        services.AddSingleton<MainWindow>();
        services.AddTransient<WebWindowViewModel>();
        services.AddTransient<WebWindow>();

        return builder.Build();
    }
}
