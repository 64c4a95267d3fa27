/*
 * Registers an app startup handler, WPF default UI services and a startup service that the host
 * runs as a hosted service.
 */
using MiviDex.Host.Abstractions;
using MiviDex.Host.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace MiviDex.Host.Extensions;

public static class AppStartupExtensions
{
    public static IServiceCollection AddAppStartup<TStartupHandler>(this IServiceCollection services)
        where TStartupHandler : class, IAppStartupHandler
    {
        services.AddSingleton<TStartupHandler>();
        // Resolving through the concrete type makes both registrations share one handler instance.
        services.AddSingleton<IAppStartupHandler>(sp => sp.GetRequiredService<TStartupHandler>());
        // TryAdd keeps any implementation registered earlier, so callers can substitute their own.
        services.TryAddSingleton<IUiDispatcher, WpfUiDispatcher>();
        services.TryAddSingleton<IStartupSplash, WpfStartupSplash>();
        services.TryAddSingleton<IUpdateUIProvider, WpfUpdateUIProvider>();
        services.AddSingleton<StartupService>();
        // The factory hands the host the same StartupService singleton that other services can
        // inject.
        services.AddHostedService(sp => sp.GetRequiredService<StartupService>());
        return services;
    }
}
