using MiviDex.Common.Config;
using MiviDex.GameLib.Ingame;
using MiviDex.Host.Extensions;
using MiviDex.Web;
using MiviDex.Web.Config;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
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
        var builder = Microsoft.Extensions.Hosting.Host.CreateApplicationBuilder(args);
        var mode = builder.Configuration.GetValue("mode", ServerMode.Broadcast);
        WebAppGlobals.Port = builder.Configuration.GetValue<uint?>("port") ?? (uint)ConfigUtils.LoadConfig<AppConfig>().Port;
        builder.Services.AddHostServices(mode);
        return builder.Build();
    }
}
