using MiviDex.GameLib.Pregame.Data.Mocking;
using MiviDex.GameLib.Pregame.Lcu;
using MiviDex.GameLib.Pregame.State;
using Microsoft.Extensions.DependencyInjection;

namespace MiviDex.GameLib;

public static class GameLibServiceExtensions
{
    /// <summary>
    /// Registers the game library's shared services: the League client reader, the champion
    /// select state and its mock.
    /// </summary>
    public static IServiceCollection AddGameLib(this IServiceCollection services)
    {
        services.AddSingleton<LeagueClientApi>();
        services.AddSingleton<LcuState>();
        services.AddSingleton<ChampSelectState>();
        services.AddSingleton<ChampSelectStateMock>();
        services.AddSingleton<PreGameController>();
        return services;
    }
}
