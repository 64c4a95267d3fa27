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
    /// the champion select state and its mock.
    /// </summary>
    public static IServiceCollection AddGameLib(this IServiceCollection services)
    {
        services.AddSingleton<LeagueReplayApiClient>();
        services.AddSingleton<IReplayPlaybackEndpoint>(sp => sp.GetRequiredService<LeagueReplayApiClient>());
        services.AddSingleton<IReplayRenderEndpoint>(sp => sp.GetRequiredService<LeagueReplayApiClient>());
        services.AddSingleton<LeagueClientApi>();
        services.AddSingleton<LcuState>();
        services.AddSingleton<ChampSelectState>();
        services.AddSingleton<ChampSelectStateMock>();
        services.AddSingleton<PreGameController>();
        return services;
    }
}
