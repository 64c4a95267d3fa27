using MiviDex.GameLib.Replay;
using MiviDex.GameLib.Replay.Data;
using Microsoft.Extensions.DependencyInjection;

namespace MiviDex.GameLib;

public static class GameLibServiceExtensions
{
    /// <summary>
    /// Registers the game library's services that the host does not name one by one: the game's
    /// replay API, for replay playback and for the game's own interface.
    /// </summary>
    public static IServiceCollection AddGameLib(this IServiceCollection services)
    {
        services.AddSingleton<LeagueReplayApiClient>();
        services.AddSingleton<IReplayPlaybackEndpoint>(sp => sp.GetRequiredService<LeagueReplayApiClient>());
        services.AddSingleton<IReplayRenderEndpoint>(sp => sp.GetRequiredService<LeagueReplayApiClient>());
        return services;
    }
}
