using MiviDex.Common.Api.Scene.Events;
using MiviDex.Web.Services;
using Microsoft.Extensions.DependencyInjection;

namespace MiviDex.Common.Api.Scene;

public static class SceneApiExtensions
{
    /// <summary>
    /// Registers what the scene API serves besides the SceneManager itself, which the host builds
    /// with its library paths: the scene event fan-out and the script console store.
    /// </summary>
    public static IServiceCollection AddSceneApi(this IServiceCollection services)
    {
        services.AddSingleton<SceneEventBroadcaster>();
        services.AddSingleton<ScriptConsoleStore>();
        return services;
    }
}
