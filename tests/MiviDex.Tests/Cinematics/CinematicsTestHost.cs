using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MiviDex.Common.Config;
using MiviDex.Common.Hotkey;
using MiviDex.GameLib.Cinematics.Data;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Replay;
using MiviDex.GameLib.Replay.Data;
using MiviDex.Web.Rpc;
using MiviDex.Web.Services;

namespace MiviDex.Tests.Cinematics;

/// <summary>
/// The cinematics services as the program registers them (AddCinematicsHost, AddGlobalHotkeys,
/// 001's SequenceDbContext, AddGameLib's replay API, the config files), over the test data folder.
/// The game's replay API is pointed at a closed port on this machine, so it never answers.
/// </summary>
internal static class CinematicsTestHost
{
    public static ServiceProvider Build()
    {
        var services = new ServiceCollection();
        services.AddLogging(logging => logging.SetMinimumLevel(LogLevel.Warning));
        services.AddSingleton(new IngameConfigFile { ReplayApiAddress = "https://127.0.0.1:9/" });
        services.AddSingleton(ConfigUtils.LoadConfig<CinematicHotkeyConfig>());
        services.AddSingleton<LeagueReplayApi>();
        services.AddSingleton<SequenceDbContext>();
        services.AddSingleton<CinematicDbContext>();
        services.AddSingleton<CinematicEditorPresence>();
        services.AddSingleton<CinematicsRpcImpl>();
        services.AddSingleton<ICinematicsRpc>(static sp => sp.GetRequiredService<CinematicsRpcImpl>());
        services.AddSingleton<CinematicHotkeyHandler>();
        return services.BuildServiceProvider();
    }
}
