/*
 * Reports desktop-host telemetry. When analytics are enabled, StartAsync stamps the session start,
 * subscribes to credential, game and stroke events, and starts a five-minute heartbeat; StopAsync
 * detaches them, tracks app_end and blocks on a flush. Each credential change runs
 * TryReportSessionAsync, which waits for a user email, loaded access credentials and a Cognito
 * identity id, then uses that id as the distinct id and sends identify and app_start once per
 * start. The game handlers share _gameStart so game_ended can carry a duration, and GetTierInfo
 * supplies the tier label for session, identify and heartbeat events.
 */
using Amazon.CognitoIdentity;
using NordeTec.Telemetry;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Config;
using MiviDex.Common.Telemetry;
using Farsight;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.Telemetry;

/// <summary>
/// Native .NET host background service that reports app lifecycle, game events,
/// and stroke property changes to telemetry.
///
/// Session reporting is deferred until an authenticated user with access credentials
/// is available, so the Cognito identityId can be used as the Mixpanel distinct_id
/// (enabling server-side $merge with client-side events).
///
/// Abstract base class — subclassed by host-specific variants.
/// </summary>
public abstract class NativeHostTelemetryServiceBase : IHostedService, IDisposable
{
    /// <summary>
    /// The first tick comes one full interval after StartAsync; a 12-minute session gets heartbeats
    /// at minutes 5 and 10.
    /// </summary>
    private static readonly TimeSpan HeartbeatInterval = TimeSpan.FromMinutes(5);

    private readonly NordeTecTelemetryClient _telemetry;
    private readonly AnalyticsConfig _config;
    private readonly CredentialsConfig _credentials;
    private readonly CognitoAWSCredentials _aws;
    private readonly Microsoft.Extensions.Logging.ILogger _logger;
    /// <summary>
    /// The timer is created stopped, with infinite due time and period, so no heartbeat fires
    /// before StartAsync or when telemetry is disabled.
    /// </summary>
    private readonly Timer _heartbeatTimer;

    private DateTime _sessionStart;
    private DateTime? _gameStart;
    private bool _disposed;
    /// <summary>
    /// Both report flags are cleared in StartAsync, so each start identifies and tracks app_start
    /// again.
    /// </summary>
    private bool _sessionReported;
    private bool _identityReported;

    protected NativeHostTelemetryServiceBase(
        NordeTecTelemetryClient telemetry,
        AnalyticsConfig config,
        CredentialsConfig credentials,
        CognitoAWSCredentials aws,
        Microsoft.Extensions.Logging.ILogger logger)
    {
        _telemetry = telemetry;
        _config = config;
        _credentials = credentials;
        _aws = aws;
        _logger = logger;
        _heartbeatTimer = new Timer(_ => SendHeartbeat(), null, Timeout.Infinite, Timeout.Infinite);
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        if (!_config.Enabled)
        {
            _logger.LogDebug("Telemetry disabled, skipping service start");
            return Task.CompletedTask;
        }

        // Nothing below runs when analytics are disabled, so StopAsync and the handlers repeat the
        // Enabled check.
        _sessionStart = DateTime.UtcNow;
        _sessionReported = false;
        _identityReported = false;

        _credentials.OnCredentialsChanged += OnCredentialsChanged;
        LeagueConnector.GameStarted += OnGameStarted;
        LeagueConnector.GameEnded += OnGameEnded;
        LeagueDrawingConnector.StrokePropertiesChanged += OnStrokePropertiesChanged;
        _heartbeatTimer.Change(HeartbeatInterval, HeartbeatInterval);

        _logger.LogInformation("Native host telemetry service started");
        return Task.CompletedTask;
    }

    private void OnCredentialsChanged(object? sender, EventArgs e)
    {
        // The task is discarded because the event handler returns void; reporting continues after
        // the handler has returned.
        _ = TryReportSessionAsync();
    }

    private async Task TryReportSessionAsync()
    {
        // Each early return leaves both flags unset, so the next credentials change retries the
        // whole sequence.
        if (string.IsNullOrEmpty(_credentials.User?.Email))
            return;

        // Wait for access credentials to be available
        if (!_credentials.AccessLoaded)
            return;

        // Null here means the Cognito lookup threw; the exception was already logged at debug
        // level.
        var identityId = await ResolveIdentityIdAsync();
        if (string.IsNullOrEmpty(identityId))
            return; // Not available yet, will retry on next credentials change

        // Set distinct_id to Cognito identityId for $merge with client-side events
        _telemetry.SetDistinctId(identityId);

        // GetTierInfo also pushes the sorted feature list to the client before any event below is
        // sent.
        var (tier, features) = GetTierInfo();

        // $identify once per authenticated session; group membership is asserted here
        // too so backend-native events still get per-Tier cohorting.
        if (!_identityReported)
        {
            // The flag is set before Identify, so a credentials change during this call cannot
            // start a second identify.
            _identityReported = true;
            _telemetry.Identify(identityId, new Dictionary<string, object>
            {
                ["platform"] = "desktop",
                ["tier"] = tier,
                ["features"] = features
            });
            _telemetry.GroupIdentify("tier", tier);
        }

        // App-start tracked once per session.
        if (_sessionReported)
            return;

        // app_start comes after SetDistinctId, so it is attributed to the Cognito identity rather
        // than an anonymous id.
        _sessionReported = true;
        _telemetry.Track("app_start", new()
        {
            ["platform"] = "desktop",
            ["tier"] = tier
        });

        // Flush immediately so app_start is sent before stroke events can fill the batch
        _ = _telemetry.FlushAsync(true);

        _logger.LogDebug("Telemetry session reported for tier: {Tier}", tier);
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        if (!_config.Enabled)
            return Task.CompletedTask;

        _credentials.OnCredentialsChanged -= OnCredentialsChanged;
        LeagueConnector.GameStarted -= OnGameStarted;
        LeagueConnector.GameEnded -= OnGameEnded;
        LeagueDrawingConnector.StrokePropertiesChanged -= OnStrokePropertiesChanged;
        _heartbeatTimer.Change(Timeout.Infinite, Timeout.Infinite);

        // Duration runs from the StartAsync timestamp; 90.7 seconds is truncated to 90 by the int
        // cast.
        var duration = DateTime.UtcNow - _sessionStart;
        _telemetry.Track("app_end", new()
        {
            ["session_duration_seconds"] = (int)duration.TotalSeconds
        });

        // Synchronous flush before process exits
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3));
        // This blocks the stopping thread for at most three seconds, when the token cancels the
        // flush.
        _telemetry.FlushAsync(false, cts.Token).GetAwaiter().GetResult();

        _logger.LogInformation("Native host telemetry service stopped. Session duration: {Duration}", duration);
        return Task.CompletedTask;
    }

    private void OnGameStarted(object? sender, NativeGameStartedEventArgs e)
    {
        if (!_config.Enabled) return;

        // Only one game is tracked; a second start before an end overwrites the timestamp.
        _gameStart = DateTime.UtcNow;

        _telemetry.Track("game_started", new()
        {
            ["source"] = "backend"
        });

        _logger.LogDebug("Telemetry: game started");
    }

    private void OnGameEnded(object? sender, NativeGameEndedEventArgs e)
    {
        if (!_config.Enabled) return;

        // game_ended with no recorded start reports zero seconds, and clearing the field makes a
        // repeated end report zero too.
        var duration = _gameStart.HasValue
            ? DateTime.UtcNow - _gameStart.Value
            : TimeSpan.Zero;
        _gameStart = null;

        _telemetry.Track("game_ended", new()
        {
            ["source"] = "backend",
            ["duration_seconds"] = (int)duration.TotalSeconds
        });

        _logger.LogDebug("Telemetry: game ended (duration: {Duration})", duration);
    }

    private void OnStrokePropertiesChanged(object? sender, PartialStrokeProperties e)
    {
        // Null stroke args are dropped rather than tracked as an empty event.
        if (!_config.Enabled || e == null) return;

        var properties = e.ToTelemetryProperties();

        _telemetry.Track("stroke_properties_changed", properties);
    }

    private (string tier, string features) GetTierInfo()
    {
        var features = _credentials.GetCurrentFeatures();

        // The checks run from highest to lowest, so a feature set holding Pro and Basic reports
        // "pro", and one with none of the three reports "free".
        string tier;
        if (features.Has(NordeTecIPC.LeagueBroadcast.Commands.Feature.Enterprise))
            tier = "enterprise";
        else if (features.Has(NordeTecIPC.LeagueBroadcast.Commands.Feature.Pro))
            tier = "pro";
        else if (features.Has(NordeTecIPC.LeagueBroadcast.Commands.Feature.Basic))
            tier = "basic";
        else
            tier = "free";

        // Ordering by the numeric flag value keeps the feature list in a stable order between
        // calls.
        _telemetry.SetFeatures(features.OrderBy(f => (uint)f).Select(f => f.ToString()));

        return (tier, features.ToString());
    }

    private void SendHeartbeat()
    {
        // A timer callback already queued when Dispose runs sends nothing once _disposed is set.
        if (!_config.Enabled || _disposed)
            return;

        var (tier, _) = GetTierInfo();
        _telemetry.Track("session_heartbeat", new() { ["tier"] = tier });
    }

    /// <summary>
    /// Attempts to resolve the Cognito identityId used as Mixpanel distinct_id.
    /// Returns null when it cannot be resolved yet.
    /// </summary>
    private async Task<string?> ResolveIdentityIdAsync()
    {
        try
        {
            // Any exception is caught below, so callers only ever see an id or null.
            var identityId = await _aws.GetIdentityIdAsync();
            return identityId;
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Telemetry: could not resolve Cognito identityId yet");
            return null;
        }
    }

    public void Dispose()
    {
        // Repeated calls return here, so the timer is disposed only once.
        if (_disposed) return;
        GC.SuppressFinalize(this);
        _disposed = true;
        _heartbeatTimer.Dispose();
    }
}
