using MiviDex.Common.Style;
using MiviDex.Common.Style.Set;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace MiviDex.Web.Services.StyleMigration;

/// <summary>
/// Registers the style v2 provisioning.
/// </summary>
public static class StyleMigrationServiceExtensions
{
    public static IServiceCollection AddStyleV2Provisioning(this IServiceCollection services)
    {
        services.AddSingleton<StyleEditorV2Registry>();
        // The registry and engine are singletons, so they must hold no per-request state.
        services.AddSingleton<StyleV2ProvisioningEngine>();

        // Singleton so other services can interact with it before the hosted service
        // starts during startup.
        services.AddSingleton<StyleV2ProvisioningService>();
        // Resolves the same singleton rather than registering a second instance for hosting.
        services.AddHostedService(provider => provider.GetRequiredService<StyleV2ProvisioningService>());

        return services;
    }
}
