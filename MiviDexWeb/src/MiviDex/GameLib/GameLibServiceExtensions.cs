using MiviDex.GameLib.PostGame;
using MiviDex.GameLib.PostGame.Damage;
using MiviDex.GameLib.PostGame.Gold;
using MiviDex.GameLib.PostGame.State;
using MiviDex.GameLib.Pregame.Data.Mocking;
using MiviDex.GameLib.Pregame.Lcu;
using MiviDex.GameLib.Pregame.State;
using MiviDex.GameLib.Replay;
using MiviDex.GameLib.Replay.Data;
using Microsoft.Extensions.DependencyInjection;

namespace MiviDex.GameLib;

public static class GameLibServiceExtensions
{
    /// <summary>
    /// Registers the game library's services that the host does not name one by one: the game's
    /// replay API, for replay playback and for the game's own interface; the League client reader,
    /// the champion select state and its mock; the post-game controller, graphs, mock and its
    /// rotation, and the active post-game view.
    /// </summary>
    public static IServiceCollection AddGameLib(this IServiceCollection services)
    {
        services.AddSingleton<LeagueReplayApi>();
        LeagueReplayApi.RegisterEndpoints(services);
        services.AddSingleton<LeagueClientApi>();
        services.AddSingleton<LcuState>();
        services.AddSingleton<ChampSelectState>();
        services.AddSingleton<ChampSelectStateMock>();
        services.AddSingleton<PreGameController>();
        services.AddSingleton<PostGameController>();
        services.AddSingleton<PostGameGoldGraphController>();
        services.AddSingleton<PostGameDamageGraphController>();
        services.AddSingleton<PostGameMockController>();
        services.AddSingleton<PostGameMockRotationService>();
        services.AddHostedService(sp => sp.GetRequiredService<PostGameMockRotationService>());
        services.AddSingleton<PostGameActiveViewService>();
        return services;
    }
}
