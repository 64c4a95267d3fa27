using MiviDex.Common.Config;
using MiviDex.GameLib.Ingame;
using MiviDex.Host.Abstractions;
using MiviDex.Host.Extensions;
using MiviDex.Host.Services;
using MiviDex.Web;
using MiviDex.Web.Config;
using MiviDex.Common.Abstractions;
using MiviDex.Interface;
using MiviDex.Interface.Services;
using MiviDex.Interface.Views.Windows;
using MiviDex.Web.Services;
using MiviDex.Web.Services.Login;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Serilog;
using Velopack;

namespace MiviDex.Server;

/// <summary>
/// Starts the back end without the WPF shell: the generic host with every service of the program
/// (<see cref="HostServiceExtensions.AddHostServices"/>), whose web manager serves the back end on
/// <see cref="WebAppGlobals.Port"/>. Runs until stopped (Ctrl+C).
/// Arguments: --mode Broadcast|Server|Local|Replay (default Broadcast) and --port N (default: the
/// Port of the saved AppConfig). The data folder is the user's, or MIVIDEX_DATA_PATH.
/// </summary>
public static class Program
{
    public static async Task Main(string[] args)
    {
        using var host = BuildHost(args);
        await host.RunAsync();
    }

    public static IHost BuildHost(string[] args)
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
        WebAppGlobals.Port = builder.Configuration.GetValue<uint?>("port") ?? (uint)ConfigUtils.LoadConfig<AppConfig>().Port;
        builder.Services.AddHostServices(mode);
        // What the WPF shell hands in (002 App): without a screen, these stand in for its windows.
        builder.Services.AddSingleton<IWindowService, HeadlessWindowService>();
        builder.Services.AddSingleton<ILoginUIProvider>(sp => new HostLoginUIProvider(
            sp.GetRequiredService<ILogger<HostLoginUIProvider>>(), sp.GetRequiredService<IWindowService>(), "webui/login"));
        builder.Services.AddSingleton<IFolderPickerService, HeadlessFolderPicker>();
        builder.Services.AddSingleton<IDiscordAuthService, DiscordAuthService>();
        // The shell's start-up (002 App, AddAppStartup): the sign-in flow at start, then
        // ApplicationHostService starts the app once the user has signed in.
        builder.Services.AddSingleton<ApplicationHostService>();
        builder.Services.AddSingleton<IAppStartupHandler>(sp => sp.GetRequiredService<ApplicationHostService>());
        builder.Services.AddSingleton<IAppLifecycleEvents>(sp => sp.GetRequiredService<ApplicationHostService>());
        builder.Services.AddSingleton<HeadlessStartup>();
        builder.Services.AddSingleton<IUiDispatcher>(sp => sp.GetRequiredService<HeadlessStartup>());
        builder.Services.AddSingleton<IStartupSplash>(sp => sp.GetRequiredService<HeadlessStartup>());
        builder.Services.AddSingleton<StartupService>();
        builder.Services.AddHostedService(sp => sp.GetRequiredService<StartupService>());
        builder.Services.AddSingleton<MainWindow>();
        var host = builder.Build();
        App.Services = host.Services;
        return host;
    }
}
