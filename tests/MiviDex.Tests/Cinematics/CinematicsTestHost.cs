using System.Text;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Farsight.BBObject;
using MiviDex.Common.Api.Scene.Events;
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
/// 001's SequenceDbContext, AddGameLib's replay API, Startup's SceneManager, the config files), over the
/// test data folder.
/// The game's replay API is pointed at a closed port on this machine, so it never answers.
/// </summary>
internal static class CinematicsTestHost
{
    public static ServiceProvider Build()
    {
        var services = new ServiceCollection();
        services.AddLogging(logging => logging.SetMinimumLevel(LogLevel.Warning));
        return AddCinematics(services).BuildServiceProvider();
    }

    public static IServiceCollection AddCinematics(IServiceCollection services)
    {
        services.AddSingleton(new IngameConfigFile { ReplayApiAddress = "https://127.0.0.1:9/" });
        services.AddSingleton(ConfigUtils.LoadConfig<CinematicHotkeyConfig>());
        services.AddSingleton<LeagueReplayApi>();
        services.AddSingleton<SequenceDbContext>();
        services.AddSingleton<CinematicDbContext>();
        services.AddSingleton<CinematicEditorPresence>();
        services.AddSingleton<CinematicsRpcImpl>();
        services.AddSingleton<ICinematicsRpc>(static sp => sp.GetRequiredService<CinematicsRpcImpl>());
        services.AddSingleton<CinematicHotkeyHandler>();
        services.AddSingleton(ConfigUtils.LoadConfig<GizmoHotkeyConfig>());
        services.AddSingleton<GizmoHotkeyHandler>();
        services.AddSingleton(sp => new SceneManager(new SceneLibraryPaths(ConfigUtils.SceneLibraryPath), sp.GetRequiredService<ILoggerFactory>()));
        services.AddSingleton<SceneEventBroadcaster>();
        return services;
    }

    /// <summary>A prop request as the editor sends it: Base64 of the request's JSON.</summary>
    public static string Request<T>(T request) =>
        Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(request, new JsonSerializerOptions(JsonSerializerDefaults.Web))));
}
