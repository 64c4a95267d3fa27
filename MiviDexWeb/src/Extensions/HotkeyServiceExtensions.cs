/*
 * Registers the global hotkey registration, its hosted-service wiring and six IHotkeySource
 * implementations as singletons. Because all six share one service type, resolving
 * IEnumerable<IHotkeySource> yields them in this order.
 */
using MiviDex.Common.Hotkey;
using MiviDex.Web.Services;

namespace MiviDex.Web.Extensions;

public static class HotkeyServiceExtensions
{
    public static IServiceCollection AddGlobalHotkeys(this IServiceCollection services)
    {
        services.AddSingleton<GlobalHotKeyRegistration>();
        // The factory hands back the singleton registered above, so the host starts and stops the
        // same instance that other services inject, not a second copy.
        services.AddHostedService<GlobalHotKeyRegistration>(sp => sp.GetRequiredService<GlobalHotKeyRegistration>());

        services.AddSingleton<CinematicEditorPresence>();
        services.AddSingleton<TelestratorHotkeyHandler>();
        services.AddSingleton<IHotkeySource, OverlayModeHotkeySource>();
        services.AddSingleton<IHotkeySource, ChampionDetailHotkeySource>();
        services.AddSingleton<IHotkeySource, TelestratorHotkeySource>();
        services.AddSingleton<IHotkeySource, CinematicHotkeySource>();
        services.AddSingleton<IHotkeySource, GizmoHotkeySource>();
        services.AddSingleton<IHotkeySource, CasterOverlayHotkeySource>();

        return services;
    }
}
