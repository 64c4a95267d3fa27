/*
 * Registers LocalFarsightDataSource as the singleton IGameDataSource only when the server runs in
 * Local or Replay mode. In any other ServerMode this method adds nothing.
 */
using MiviDex.Common.Config;
using MiviDex.Common.GameDataSource;
using MiviDex.GameLib.Ingame;

namespace MiviDex.Web.Extensions;

public static class GameDataSourceExtensions
{
    public static IServiceCollection AddGameDataSource(this IServiceCollection services, ServerMode mode)
    {
        if (mode is ServerMode.Local or ServerMode.Replay)
        {
            services.AddSingleton<IGameDataSource, LocalFarsightDataSource>();
        }
        return services;
    }
}
