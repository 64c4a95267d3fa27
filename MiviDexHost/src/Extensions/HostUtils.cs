using System.Diagnostics;
using MiviDex.Common.CommunityDragon.V2;
using MiviDex.Host.Services;
using MiviDex.Web;
using MiviDex.Web.Services;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace MiviDex.Host.Extensions;

/// Registrations of the host that bring in the web back end and its Community Dragon cache.
public static class HostUtils
{
    /// Adds the web back end to the host: Startup's services go into the host's own container, and the
    /// <see cref="AppWebManager"/> serves Startup's pipeline on Kestrel once the host starts.
    public static IServiceCollection AddWebManager(IServiceCollection services)
    {
        var startup = new Startup();
        startup.ConfigureServices(services);

        // What the web host program would otherwise register for the pipeline's middleware.
        services.TryAddSingleton(new DiagnosticListener("Microsoft.AspNetCore"));
        services.TryAddSingleton<DiagnosticSource>(sp => sp.GetRequiredService<DiagnosticListener>());
        services.TryAddSingleton<IWebHostEnvironment, AppWebHostEnvironment>();

        services.AddSingleton(sp => new AppWebManager(sp, startup.Configure));
        services.AddSingleton<IServer>(sp => sp.GetRequiredService<AppWebManager>());
        // Registered after Startup's hosted services, so Kestrel starts once they have started.
        services.AddHostedService(sp => sp.GetRequiredService<AppWebManager>());
        return services;
    }

    /// Adds the Community Dragon game data cache and the broadcaster that reports its jobs to the UI.
    public static IServiceCollection AddCommunityDragonV2(IServiceCollection services)
    {
        services.AddSingleton<CommunityDragonManagerV2>();
        services.AddHostedService(sp => sp.GetRequiredService<CommunityDragonManagerV2>());
        services.AddSingleton<AssetCacheJobBroadcaster>();
        return services;
    }
}
