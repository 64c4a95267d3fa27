using System.Collections.Concurrent;
using NordeTec.Telemetry;
using MiviDex.Web.Websocket;
using MiviDex.Web.Websocket.Messages.UI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.OverlayHealth;

/// <summary>
/// Tracks health reports posted by overlay instances and the fullscreen UI webview, and
/// broadcasts a combined snapshot to UI overlay sockets.
///
/// Each session (page load) sends a report every few seconds, including an immediate one on
/// load. A session that stops reporting for <see cref="SessionExpiryMs"/> disappears, so a
/// closed overlay clears itself without an explicit offline signal.
/// </summary>
public sealed class OverlayHealthService(
    ILogger<OverlayHealthService> logger,
    WebUISocketServer uiSocketServer,
    IServiceProvider serviceProvider
) : IHostedService, IDisposable
{
    // An entry missing for this long means the overlay was closed or the webview crashed.
    private const long SessionExpiryMs = 30_000;
    /// <summary>
    /// One second between ticks, so a closed overlay vanishes from the panel between 30 and about
    /// 31 seconds after its last report.
    /// </summary>
    private const int BroadcastIntervalMs = 1000;

    // An issue that stays active across ticks would otherwise be reported on every report
    // POST. Re-emit once per window so a long-running issue is counted periodically instead.
    private const long AnalyticsReemitWindowMs = 30L * 60 * 1000;

    // Dedupe entries whose issue has cleared would otherwise accumulate forever across
    // long-running sessions. An issue that reappears after the key is dropped is reported
    // as newly detected.
    private const long AnalyticsDedupeTtlMs = 6L * 3600 * 1000;

    /// <summary>
    /// Keyed by session id; a later report from the same session replaces its snapshot outright
    /// rather than merging into it.
    /// </summary>
    private readonly ConcurrentDictionary<string, OverlayHealthSnapshot> _sessions = new();

    // Issue key -> epoch ms last reported to analytics. Shared across sessions so several
    // overlay browser sources watching the same game still count as one user issue.
    private readonly ConcurrentDictionary<string, long> _analyticsReported = new();

    private Timer? _timer;

    /// <summary>
    /// <c>0</c> while reports are not being accepted. Flipped first during shutdown so the
    /// report endpoint turns away beacons that race the final broadcast.
    /// </summary>
    private int _acceptingReports;

    /// <summary>Whether new reports are currently accepted.</summary>
    public bool IsAcceptingReports => Volatile.Read(ref _acceptingReports) != 0;

    /// <summary>
    /// Set whenever the session set changes between ticks, so an unchanged set is not
    /// re-broadcast to every UI client once a second.
    /// </summary>
    private int _dirty;

    /// <inheritdoc />
    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Reports are opened before the timer starts, so anything ingested after startup is seen
        // by the first tick one second later.
        Interlocked.Exchange(ref _acceptingReports, 1);
        _timer = new Timer(_ => Tick(), null, BroadcastIntervalMs, BroadcastIntervalMs);
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task StopAsync(CancellationToken cancellationToken)
    {
        StopAcceptingReports();
        // The timer is only paused here; Dispose releases it. A tick already running may still
        // finish its broadcast.
        _timer?.Change(Timeout.Infinite, Timeout.Infinite);
        return Task.CompletedTask;
    }

    /// <summary>Stops accepting new reports.</summary>
    public void StopAcceptingReports() =>
        Interlocked.Exchange(ref _acceptingReports, 0);

    /// <summary>Records a report from an overlay session.</summary>
    public void Ingest(OverlayHealthReportDto report)
    {
        // A report without a session id has no key to store under, so it is dropped and changes
        // nothing, not even the dirty flag.
        if (string.IsNullOrWhiteSpace(report.SessionId))
            return;

        var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        var snapshot = new OverlayHealthSnapshot
        {
            SessionId = report.SessionId,
            Source = report.Source,
            Url = report.Url,
            Severity = WorstSeverity(report.Issues),
            LastSeen = now,
            Metrics = report.Metrics,
            Issues = report.Issues
        };

        // The dirty flag is set after the store, so a tick that clears the flag always sees this
        // snapshot or catches it on the next tick.
        _sessions[report.SessionId] = snapshot;
        Interlocked.Exchange(ref _dirty, 1);

        ReportNewIssuesToAnalytics(report);

        if (logger.IsEnabled(LogLevel.Trace))
        {
            logger.LogTrace(
                "Overlay health from {Kind}/{Name} ({Session}): {Severity}, {IssueCount} issue(s), {Fps}fps",
                report.Source.Kind, report.Source.Name ?? "-", report.SessionId, snapshot.Severity,
                report.Issues.Count, report.Metrics.Fps);
        }
    }

    /// <summary>Returns the current sessions.</summary>
    public IReadOnlyList<OverlayHealthSnapshot> GetSnapshot() =>
        [.. _sessions.Values];

    private void ReportNewIssuesToAnalytics(OverlayHealthReportDto report)
    {
        if (report.Issues.Count == 0)
            return;

        // Telemetry is optional — keep the service usable without it registered.
        var telemetry = serviceProvider.GetService<NordeTecTelemetryClient>();
        if (telemetry is null)
            return;

        // A fresh timestamp is taken here rather than reusing the snapshot's, so the dedupe window
        // is measured from the moment of emission.
        var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        // A missing name becomes empty so that a null name and an empty name share one dedupe key.
        var sourceName = report.Source.Name ?? "";

        foreach (var issue in report.Issues)
        {
            // Severity is not part of the key, so a warning that becomes an error within the
            // window is not reported again.
            var key = $"{report.Source.Kind}:{sourceName}:{issue.Kind}";

            if (_analyticsReported.TryGetValue(key, out var lastReported)
                && now - lastReported < AnalyticsReemitWindowMs)
            {
                continue;
            }

            // TryAdd claims an absent key; TryUpdate with the observed value claims a key
            // only while the window check above still holds. Both failing means a concurrent
            // ingest already claimed this window — without this the issue would be
            // double-counted.
            var claimed = lastReported == 0
                ? _analyticsReported.TryAdd(key, now)
                : _analyticsReported.TryUpdate(key, now, lastReported);
            if (!claimed)
                continue;

            telemetry.Track("overlay_issue", new Dictionary<string, object>
            {
                ["issue_kind"] = issue.Kind,
                ["severity"] = issue.Severity,
                ["source_kind"] = report.Source.Kind,
                ["source_name"] = sourceName,
            });
        }
    }

    private void Tick()
    {
        try
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var cutoff = now - SessionExpiryMs;

            // An expired session has to count as a change — otherwise the last snapshot
            // carrying the dead session is the last snapshot sent and the panel keeps showing it.
            var expired = false;
            // ConcurrentDictionary enumeration tolerates concurrent ingests; a session refreshed
            // mid-scan may still be removed if its old entry was read.
            foreach (var entry in _sessions)
            {
                if (entry.Value.LastSeen >= cutoff)
                    continue;

                if (_sessions.TryRemove(entry.Key, out _))
                    expired = true;
            }

            // With a 6 hour TTL and a 30 minute re-emit window, a key that is still active is
            // refreshed long before it could expire.
            var analyticsCutoff = now - AnalyticsDedupeTtlMs;
            foreach (var entry in _analyticsReported)
            {
                if (entry.Value >= analyticsCutoff)
                    continue;

                _analyticsReported.TryRemove(entry.Key, out _);
            }

            if (expired)
                Interlocked.Exchange(ref _dirty, 1);

            // Only an actually-changed session set is rebroadcast; the flag is cleared before
            // enumerating, so a change landing mid-broadcast is simply picked up next tick.
            if (Interlocked.Exchange(ref _dirty, 0) == 0)
                return;

            // The broadcast is not awaited, so the catch below only sees failures thrown
            // synchronously before the first await.
            uiSocketServer.BroadcastAsync(new OverlayHealthMessage
            {
                Overlays = _sessions.Values.ToList()
            });
        }
        catch (Exception ex)
        {
            logger.LogDebug(ex, "Failed to broadcast overlay health snapshot");
        }
    }

    // Computes the worst severity server-side so the value is consistent for every
    // consumer rather than trusting the reporting source.
    private static string WorstSeverity(IEnumerable<OverlayHealthIssueDto> issues)
    {
        // Unknown or missing severity strings rank 0, so a report made only of such issues is
        // reported as "ok".
        var worst = 0;
        foreach (var issue in issues)
        {
            var rank = issue.Severity switch
            {
                "error" => 3,
                "warning" => 2,
                "info" => 1,
                _ => 0,
            };

            if (rank > worst)
                worst = rank;
        }

        return worst switch
        {
            3 => "error",
            2 => "warning",
            1 => "info",
            _ => "ok",
        };
    }

    /// <inheritdoc />
    public void Dispose() => _timer?.Dispose();
}
