/*
 * Turns app lifecycle, game and caster-command events into telemetry events while analytics is
 * enabled. StartAsync resets the session counters, subscribes to credential, game and
 * caster-command events, and arms a five-minute heartbeat. StopAsync unsubscribes, sends app_end
 * with the session duration and game count, and waits up to three seconds for the flush. Identify
 * and app_start wait for credential changes, because they need a logged-in user, loaded access and
 * a resolved Cognito identity id. Every event except caster commands calls GetTierInfo, which also
 * pushes the current feature list to the telemetry client.
 */
using System.Linq;
using Amazon.CognitoIdentity;
using NordeTec.Telemetry;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Config;
using MiviDex.Common.Telemetry;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.State.Event;
using MiviDex.Web.Services;
using MiviDex.Web.Services.Login;
using NordeTecIPC.LeagueBroadcast.Commands;
using Farsight.Auth;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Interface.Services;

/// <summary>
///     Hosted service that reports interface-level telemetry events (session start/end, game spectated, tier info),
///     plus a coarse session heartbeat and caster-command trail.
/// </summary>
public class InterfaceTelemetryService : IHostedService, IDisposable
{
    /// <summary>
    /// Used as both the first delay and the period, so the first heartbeat comes five minutes after
    /// start, not at start.
    /// </summary>
    private static readonly TimeSpan HeartbeatInterval = TimeSpan.FromMinutes(5);

    private readonly NordeTecTelemetryClient _telemetry;
    private readonly AnalyticsConfig _config;
    private readonly CredentialsConfig _credentials;
    private readonly CognitoAWSCredentials _aws;
    private readonly IngameController _ingameController;
    private readonly ILogger<InterfaceTelemetryService> _logger;
    private readonly Timer _heartbeatTimer;

    private DateTime _sessionStart;
    private DateTime? _gameStart;
    /// <summary>
    /// Counts GameStarted events since StartAsync; the total is reported in app_end.
    /// </summary>
    private int _gamesSpectated;
    private bool _disposed;
    /// <summary>
    /// These two flags limit app_start and Identify to one each per StartAsync, however often the
    /// credentials change.
    /// </summary>
    private bool _sessionReported;
    private bool _identityReported;

    public InterfaceTelemetryService(
        NordeTecTelemetryClient telemetry,
        AnalyticsConfig config,
        CredentialsConfig credentials,
        CognitoAWSCredentials aws,
        IngameController ingameController,
        ILogger<InterfaceTelemetryService> logger)
    {
        _telemetry = telemetry;
        _config = config;
        _credentials = credentials;
        _aws = aws;
        _ingameController = ingameController;
        _logger = logger;
        // Created stopped, with infinite due time and period; only StartAsync arms it, after the
        // enabled check, so a disabled service never sends a heartbeat.
        _heartbeatTimer = new Timer(_ => SendHeartbeat(), null, Timeout.Infinite, Timeout.Infinite);
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        if (!_config.Enabled)
        {
            _logger.LogDebug("Interface telemetry disabled, skipping service start");
            return Task.CompletedTask;
        }

        // Reset on each start so that a host which stops and starts again reports a fresh session.
        _sessionStart = DateTime.UtcNow;
        _gamesSpectated = 0;
        _sessionReported = false;
        _identityReported = false;

        _credentials.OnCredentialsChanged += OnCredentialsChanged;

        _ingameController.GameStarted += OnGameStarted;
        _ingameController.GameEnded += OnGameEnded;
        CasterCommandTelemetry.CommandTracked += OnCasterCommand;

        _heartbeatTimer.Change(HeartbeatInterval, HeartbeatInterval);

        _logger.LogInformation("Interface telemetry service started");
        return Task.CompletedTask;
    }

    private void OnCredentialsChanged(object? sender, EventArgs e)
    {
        // The task is discarded so the event raiser does not wait on the Cognito lookup; an
        // exception from it is not observed here.
        _ = TryReportSessionAsync();
    }

    private async Task TryReportSessionAsync()
    {
        // Each of these guards returns quietly; the only retry is a later OnCredentialsChanged
        // running the whole check again.
        if (string.IsNullOrEmpty(_credentials.User?.Email))
            return;

        if (!_credentials.AccessLoaded)
            return;

        var identityId = await ResolveIdentityIdAsync();
        if (string.IsNullOrEmpty(identityId))
            return;

        // Set on every pass so that later events carry the identity id even when Identify has
        // already run.
        _telemetry.SetDistinctId(identityId);
        var tier = GetTierInfo();

        if (!_identityReported)
        {
            // Identify once, independently of the app_start event.
            _identityReported = true;
            _telemetry.Identify(identityId, new Dictionary<string, object>
            {
                ["platform"] = "desktop",
                ["tier"] = tier.Tier,
                ["features"] = tier.Features
            });
            _telemetry.GroupIdentify("tier", tier.Tier);
        }

        if (_sessionReported)
            return;
        _sessionReported = true;

        _telemetry.Track("app_start", new Dictionary<string, object>
        {
            ["platform"] = "desktop",
            ["tier"] = tier.Tier,
            ["features"] = tier.Features
        });

        // The flush is started but not awaited, so reporting does not block on the upload.
        _ = _telemetry.FlushAsync(true, default);

        _logger.LogDebug("Telemetry session reported for tier: {Tier}", tier.Tier);
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        // StartAsync subscribed nothing when disabled, so there is nothing to undo or report.
        if (!_config.Enabled) return Task.CompletedTask;

        _credentials.OnCredentialsChanged -= OnCredentialsChanged;
        _ingameController.GameStarted -= OnGameStarted;
        _ingameController.GameEnded -= OnGameEnded;
        CasterCommandTelemetry.CommandTracked -= OnCasterCommand;
        _heartbeatTimer.Change(Timeout.Infinite, Timeout.Infinite);

        var sessionDuration = DateTime.UtcNow - _sessionStart;
        var tier = GetTierInfo();

        _telemetry.Track("app_end", new Dictionary<string, object>
        {
            ["session_duration_seconds"] = (int)sessionDuration.TotalSeconds,
            ["games_spectated"] = _gamesSpectated,
            ["tier"] = tier.Tier
        });

        // The cancellation source expires after three seconds and is passed to the flush, whose
        // result is waited on synchronously so app_end can go out before shutdown.
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3));
        _telemetry.FlushAsync(false, cts.Token).GetAwaiter().GetResult();

        _logger.LogInformation("Interface telemetry stopped. Session: {Duration}, Games: {Games}",
            sessionDuration, _gamesSpectated);
        return Task.CompletedTask;
    }

    private void OnGameStarted(object? sender, GameStartedEventArgs e)
    {
        if (!_config.Enabled) return;

        // Only one game start is kept: a second start before an end overwrites it, and the end
        // measures from the latest start.
        _gameStart = DateTime.UtcNow;
        _gamesSpectated++;

        _telemetry.Track("game_spectated", new Dictionary<string, object>
        {
            ["source"] = "backend",
            ["is_mock"] = e.IsMock,
            ["tier"] = GetTierInfo().Tier
        });

        _logger.LogDebug("Telemetry: game spectated (#{Count})", _gamesSpectated);
    }

    private void OnGameEnded(object? sender, GameEndedEventArgs e)
    {
        if (!_config.Enabled) return;

        // A game that started 2550.7 seconds ago reports 2550, because the cast truncates. An end
        // with no recorded start reports 0, and resetting to null makes a repeated end report 0 as
        // well.
        var duration = _gameStart.HasValue ? DateTime.UtcNow - _gameStart.Value : TimeSpan.Zero;
        _gameStart = null;

        _telemetry.Track("game_spectate_ended", new Dictionary<string, object>
        {
            ["source"] = "backend",
            ["duration_seconds"] = (int)duration.TotalSeconds,
            ["tier"] = GetTierInfo().Tier
        });
    }

    private void OnCasterCommand(CasterCommandTelemetryEvent e)
    {
        if (!_config.Enabled) return;

        var props = new Dictionary<string, object>
        {
            ["name"] = e.Name,
            ["origin"] = e.Origin
        };
        // The detail field is added only when the command supplied a non-empty detail.
        if (!string.IsNullOrEmpty(e.Detail))
            props["detail"] = e.Detail!;

        _telemetry.Track("caster_command", props);
    }

    /// <summary>
    /// The highest feature wins: Enterprise maps to enterprise, otherwise Premium to pro, otherwise
    /// Light to basic, otherwise free, so a set holding Premium and Light reports pro. As a side
    /// effect, each call pushes the features, sorted by numeric value, to the telemetry client.
    /// </summary>
    private (string Tier, string Features) GetTierInfo()
    {
        var features = _credentials.GetCurrentFeatures();
        string tier;
        if (features.Has(Feature.Enterprise))
            tier = "enterprise";
        else if (features.Has(Feature.Premium))
            tier = "pro";
        else if (features.Has(Feature.Light))
            tier = "basic";
        else
            tier = "free";

        _telemetry.SetFeatures(features.OrderBy(f => (uint)f).Select(f => f.ToString()));
        return (tier, features.ToString());
    }

    private void SendHeartbeat()
    {
        // The _disposed check stops a timer callback that was already queued when Dispose ran.
        if (!_config.Enabled || _disposed) return;

        _telemetry.Track("session_heartbeat", new Dictionary<string, object>
        {
            ["tier"] = GetTierInfo().Tier
        });
    }

    // GetIdentityIdAsync may throw while the credentials are not ready yet; OnCredentialsChanged retries later.
    private async Task<string?> ResolveIdentityIdAsync()
    {
        try
        {
            return await _aws.GetIdentityIdAsync();
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Telemetry: could not resolve Cognito identityId yet");
            return null;
        }
    }

    public void Dispose()
    {
        // The flag makes repeated calls no-ops; only the heartbeat timer is released.
        if (_disposed) return;
        GC.SuppressFinalize(this);
        _disposed = true;
        _heartbeatTimer.Dispose();
    }
}
