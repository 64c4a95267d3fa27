using NordeTec.Telemetry;
using MiviDex.Common.Config;
using MiviDex.Web.Services.Telemetry;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.Telemetry;

/// <summary>
/// Canonical factory for app-scoped NordeTecTelemetryClient instances.
/// Each app gets its own app id and app key, backed by the same AnalyticsConfig (consent)
/// and TelemetryTokenProvider (tokenization).
/// </summary>
public static class TelemetryClientFactory
{
    public const string LeagueBroadcastAppKey = "<LEAGUE_BROADCAST_APP_KEY>";
    public const string RiftbrushAppKey      = "<RIFTBRUSH_APP_KEY>";
    public const string CoachingAppKey       = "<COACHING_APP_KEY>";

    public static NordeTecTelemetryClient Create(IServiceProvider sp, string appId, string appKey)
    {
        // All apps share one consent switch and one token provider; only the app id and key
        // differ.
        var config = sp.GetRequiredService<AnalyticsConfig>();
        var tokens = sp.GetRequiredService<TelemetryTokenProvider>();
        var logger = sp.GetRequiredService<ILogger<NordeTecTelemetryClient>>();

        var options = new TelemetryOptions
        {
            AppId   = appId,
            AppKey  = appKey,
            IngestUrl = config.Host,
            // Delegate to the existing analytics opt-out switch (AnalyticsConfig).
            ConsentEnabled = () => config.Enabled,
            GetTokenAsync = ct => tokens.GetTokenAsync(appId, ct),
            OnUnauthorized  = tokens.Invalidate,
        };

        return new NordeTecTelemetryClient(options, logger);
    }
}
