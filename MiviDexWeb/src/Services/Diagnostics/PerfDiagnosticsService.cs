/*
 * Measures the ingame data pipeline and reports its health to the web UI. When enabled at start,
 * it installs a fresh PerfStore into PerfRecorder and points the Farsight ingest callbacks at it.
 * It also swaps in a new store on each game start and hands the finished store to a bounded
 * channel on game end. A background loop ticks once a second: it resets per-session state when the
 * store generation changes, samples the process, and turns the HealthHistory reading into a status
 * via Assess and StatusGate. It then broadcasts that health when the status changes or the
 * telemetry interval has passed, and sends a full detail snapshot while a client has asked
 * recently. Event handlers and the sampling thread share the store, health and timestamps through
 * Volatile/Interlocked, and the trend queues under _trendLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using MiviDex.Common.Diagnostics;
using MiviDex.Web.Config;
using MiviDex.Web.Websocket;
using MiviDex.Web.Websocket.Messages.UI;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Ingame.State.Event;
using NordeTecIPC.LeagueBroadcast.Snapshot;
using Farsight.IPC2;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.Diagnostics;

/// <summary>
/// Samples the ingest&#8594;update&#8594;publish&#8594;socket pipeline once a second and broadcasts the verdict.
/// </summary>
public sealed partial class PerfDiagnosticsService : IHostedService, IDisposable
{
    /// <summary>
    /// Period of the PeriodicTimer that drives SampleLoopAsync.
    /// </summary>
    private static readonly TimeSpan SampleInterval = TimeSpan.FromSeconds(1);
    /// <summary>
    /// Detail broadcasts continue for this long after the last NotifyWatching call, so a client
    /// must repeat the request more often than every ten seconds.
    /// </summary>
    private static readonly TimeSpan WatchTimeout = TimeSpan.FromSeconds(10);

    private readonly ILogger<PerfDiagnosticsService> _logger;
    private readonly PerfDiagnosticsConfig _config;
    private readonly IngameController _ingameController;
    private readonly IngameConfigFile _ingameConfig;
    private readonly AppConfig _appConfig;
    private readonly IServiceProvider _services;

    /// <summary>
    /// Last time a client asked for the diagnostics detail. The detail is only broadcast while this is recent.
    /// </summary>
    private long _lastWatchRequest;
    /// <summary>
    /// Stopwatch timestamp of the last health send; starting at 0 makes the elapsed time huge, so
    /// the first reading is never held back by the telemetry rate.
    /// </summary>
    private long _lastHealthBroadcast;
    /// <summary>
    /// Zero means no start time is known; OnGameEnded and BuildDetail then report zero seconds.
    /// </summary>
    private long _gameStartTimestamp;
    /// <summary>
    /// At most one entry per successful reading, so 120 entries cover roughly the last two minutes.
    /// </summary>
    private const int TrendLength = 120;
    private readonly Queue<double> _updateTrend = new(TrendLength);
    private readonly Queue<double> _rateTrend = new(TrendLength);
    /// <summary>
    /// Guards both trend queues, which OnGameStarted clears from the event thread while the
    /// sampling thread appends and BuildDetail copies them.
    /// </summary>
    private readonly Lock _trendLock = new();

    /// <summary>
    /// Left null when diagnostics are disabled, which is why StopAsync and Dispose check for null.
    /// </summary>
    private CancellationTokenSource _cts = null!;
    private Task _sampleLoop = null!;
    /// <summary>
    /// Null means nothing is being collected: cleared by OnGameEnded and StopAsync, replaced by
    /// InstallStore.
    /// </summary>
    private PerfStore _store = null!;

    /// <summary>
    /// Touched only from the sampling thread, so neither needs a lock.
    /// </summary>
    private readonly HealthHistory _history = new();
    private readonly StatusGate _statusGate = new();

    /// <summary>
    /// Whether any update was seen this session. Once set, an empty window reads as poor rather than idle.
    /// </summary>
    private bool _everPublished;

    // Baselines for process-wide counters, taken when sampling starts.
    private long _lastGen0, _lastGen1, _lastGen2;
    private TimeSpan _lastPauseTotal;
    private long _lastAllocatedBytes;
    private TimeSpan _lastCpuTime;
    private long _lastSampleTimestamp;

    /// <summary>
    /// Bumped on every new store, so the sampling thread knows to reset its per-session state.
    /// </summary>
    private int _storeGeneration;
    /// <summary>
    /// Owned by the sampling thread; starts at 0 while StartAsync's InstallStore bumps the
    /// generation to 1, so the first tick always runs ResetSamplingState.
    /// </summary>
    private int _observedGeneration;

    private const int LargeObjectHeapGeneration = 3;

    /// <summary>
    /// A build p95 at or above this counts as poor.
    /// </summary>
    private const double BuildDeadlineMs = 250;

    /// <summary>
    /// Bounded so a subscriber that stalls cannot grow a queue for the life of the process. Oldest is dropped
    /// because the newest games matter more than a backlog of ancient ones.
    /// </summary>
    private readonly Channel<CompletedGameMeasurements> _completedGames = Channel.CreateBounded<CompletedGameMeasurements>(
        new BoundedChannelOptions(4) { FullMode = BoundedChannelFullMode.DropOldest });

    /// <summary>
    /// Always replaced with a new message, never mutated, so readers via Volatile.Read get a
    /// complete reading.
    /// </summary>
    private IngamePipelineHealthMessage _health = new();

    /// <summary>
    /// Signature of the last health message sent, so an unchanged reading is not sent again.
    /// </summary>
    private string _lastHealthSignature = string.Empty;
    /// <summary>
    /// Compared against each new status so that a change bypasses the telemetry rate limit.
    /// </summary>
    private string _lastBroadcastStatus = "idle";

    /// <summary>
    /// Only stores dependencies; nothing is wired or started until StartAsync.
    /// </summary>
    public PerfDiagnosticsService(
        ILogger<PerfDiagnosticsService> logger,
        PerfDiagnosticsConfig config,
        IngameController ingameController,
        IngameConfigFile ingameConfig,
        AppConfig appConfig,
        IServiceProvider services)
    {
        _logger = logger;
        _config = config;
        _ingameController = ingameController;
        _ingameConfig = ingameConfig;
        _appConfig = appConfig;
        _services = services;
    }

    public IngamePipelineHealthMessage CurrentHealth => Volatile.Read(ref _health);

    /// <summary>
    /// True from InstallStore until a game ends or the service stops, then false until the next
    /// game starts.
    /// </summary>
    public bool IsCollecting => Volatile.Read(ref _store) is not null;

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Returning here leaves _cts, _sampleLoop and _store null, so no sampling loop runs.
        if (!_config.Enabled)
        {
            _logger.LogInformation("Pipeline diagnostics are disabled by configuration");
            return Task.CompletedTask;
        }

        // The store is installed before the ingest callbacks are wired, and installing bumps the
        // generation the loop will see on its first tick.
        InstallStore();

        FarsightIngestDiagnostics.MessageReceived = bytes => PerfRecorder.Record(PerfMetric.IngestMessageSize, bytes);
        FarsightIngestDiagnostics.MessageDecoded = ms => PerfRecorder.Record(PerfMetric.MessageDecode, ms);
        FarsightIngestDiagnostics.StreamDesynced = () => PerfRecorder.Count(PerfMetric.StreamDesyncs);

        _ingameController.GameStarted += OnGameStarted;
        _ingameController.GameEnded += OnGameEnded;

        _cts = new CancellationTokenSource();
        // Passing CancellationToken.None means the task always starts; cancellation reaches the
        // loop only through _cts.Token.
        _sampleLoop = Task.Run(() => SampleLoopAsync(_cts.Token), CancellationToken.None);

        _logger.LogInformation("Pipeline diagnostics collecting");
        return Task.CompletedTask;
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // Unsubscribing first stops a late GameStarted from installing a new store after it is
        // cleared below.
        _ingameController.GameStarted -= OnGameStarted;
        _ingameController.GameEnded -= OnGameEnded;

        FarsightIngestDiagnostics.MessageReceived = null;
        FarsightIngestDiagnostics.MessageDecoded = null;
        FarsightIngestDiagnostics.StreamDesynced = null;
        PerfRecorder.Uninstall();

        // With the store gone, UpdateHealth publishes an empty health message on any tick that
        // runs before the loop exits.
        Volatile.Write(ref _store, null!);

        if (_cts is not null)
        {
            await _cts.CancelAsync();
        }

        if (_sampleLoop is not null)
        {
            try
            {
                // Cancellation makes WaitForNextTickAsync throw OperationCanceledException, which
                // is the expected way the loop ends.
                await _sampleLoop;
            }
            catch (OperationCanceledException) { }
        }
    }

    /// <summary>
    /// Records the start time, clears the trends, and installs a new store. The generation bump
    /// lets the sampling thread reset its history, gate and health on its next tick rather than
    /// from this thread.
    /// </summary>
    private void OnGameStarted(object? sender, GameStartedEventArgs e)
    {
        _gameStartTimestamp = Stopwatch.GetTimestamp();

        lock (_trendLock)
        {
            _updateTrend.Clear();
            _rateTrend.Clear();
        }

        InstallStore();
    }

    /// <summary>
    /// Clears the per-session health state once a new store has been installed. Sampling thread only.
    /// </summary>
    private void ResetSamplingState()
    {
        _history.Clear();
        _statusGate.Reset();
        _everPublished = false;
        _lastBroadcastStatus = "idle";
        // An empty signature differs from any real one, so the first reading of the new session is
        // sent once the send condition allows it.
        _lastHealthSignature = string.Empty;
        Volatile.Write(ref _health, new IngamePipelineHealthMessage());
    }

    public void NotifyWatching()
    {
        // Each tick within WatchTimeout of this timestamp sends a detail snapshot.
        Volatile.Write(ref _lastWatchRequest, Stopwatch.GetTimestamp());
    }

    private bool IsWatched
    {
        get
        {
            var request = Volatile.Read(ref _lastWatchRequest);
            // Zero means no client has ever asked.
            return request != 0 && Stopwatch.GetElapsedTime(request) < WatchTimeout;
        }
    }

    /// <summary>Sampling thread only.</summary>
    private static void Append(Queue<double> trend, double value)
    {
        // Keeps at most TrendLength values by dropping the oldest first; with 120 held, the 121st
        // value pushes out the first.
        if (trend.Count == TrendLength)
        {
            trend.Dequeue();
        }

        trend.Enqueue(value);
    }

    private void OnGameEnded(object? sender, GameEndedEventArgs e)
    {
        // The exchange takes the store and nulls it in one step, so a repeated end event, or one
        // after StopAsync, finds null and returns without queuing anything.
        var finished = Interlocked.Exchange(ref _store, null!);
        PerfRecorder.Uninstall();
        if (finished is null)
        {
            return;
        }

        // A game that was already running when the service started never set the timestamp, so its
        // duration is reported as 0.
        var durationSeconds = _gameStartTimestamp == 0
            ? 0
            : Stopwatch.GetElapsedTime(_gameStartTimestamp).TotalSeconds;
        _gameStartTimestamp = 0;
        // An empty list is used when the last snapshot or its heroes are null.
        var champions = e.LastSnapshot?.Heroes?.Select(hero => hero.Info.Name).ToList() ?? [];

        // With DropOldest the write does not wait; a fifth unread game pushes out the oldest
        // queued one.
        _completedGames.Writer.TryWrite(new CompletedGameMeasurements(finished, durationSeconds, champions));
    }

    /// <summary>
    /// Completed games, for a consumer that persists them. Bounded and oldest-dropped, so nobody needs to be
    /// reading for this to stay safe.
    /// </summary>
    public ChannelReader<CompletedGameMeasurements> CompletedGames => _completedGames.Reader;

    /// <summary>
    /// Publishes the store, installs it into PerfRecorder, and only then bumps the generation, so
    /// the sampling thread resets after the new store is readable.
    /// </summary>
    private void InstallStore()
    {
        var store = new PerfStore();
        Volatile.Write(ref _store, store);
        PerfRecorder.Install(store);
        Interlocked.Increment(ref _storeGeneration);
    }

    /// <summary>
    /// The process baseline is taken once before the first tick, so the first deltas cover only
    /// time since the loop began. Any exception inside a tick is logged and the loop waits for the
    /// next tick. Only cancellation, thrown from WaitForNextTickAsync, ends the loop.
    /// </summary>
    private async Task SampleLoopAsync(CancellationToken cancellationToken)
    {
        using var timer = new PeriodicTimer(SampleInterval);

        ResetProcessBaseline();

        while (await timer.WaitForNextTickAsync(cancellationToken))
        {
            try
            {
                var generation = Volatile.Read(ref _storeGeneration);
                if (generation != _observedGeneration)
                {
                    _observedGeneration = generation;
                    ResetSamplingState();
                }

                SampleProcess();
                UpdateHealth();
                BroadcastHealthIfDue();
                BroadcastDetailIfWatched();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Diagnostics sampling failed");
            }
        }
    }

    private void ResetProcessBaseline()
    {
        _lastGen0 = GC.CollectionCount(0);
        _lastGen1 = GC.CollectionCount(1);
        _lastGen2 = GC.CollectionCount(2);
        _lastPauseTotal = GC.GetTotalPauseDuration();
        _lastAllocatedBytes = GC.GetTotalAllocatedBytes(precise: false);
        _lastCpuTime = Environment.CpuUsage.TotalTime;
        _lastSampleTimestamp = Stopwatch.GetTimestamp();
    }

    /// <summary>
    /// Increments the metric once per collection since the last call, then moves the baseline. For
    /// example, previous 10 and current 13 add three increments; if current is not above previous,
    /// nothing is added.
    /// </summary>
    private static void CountCollections(PerfStore store, PerfMetric metric, int generation, ref long previous)
    {
        var current = GC.CollectionCount(generation);
        for (var collection = previous; collection < current; collection++)
        {
            store.Increment(metric);
        }
        previous = current;
    }

    private void UpdateHealth()
    {
        var store = Volatile.Read(ref _store);
        // Outside a game or without a store, the gate is reset and an empty message published; the
        // history itself is kept until the next generation reset.
        if (store is null || !_ingameController.IsInGame)
        {
            _statusGate.Reset();
            Volatile.Write(ref _health, new IngamePipelineHealthMessage());
            return;
        }

        _history.Sample(store, Stopwatch.GetTimestamp());
        // When no reading is available yet, the previous health message stays in place.
        if (!_history.TryRead(out var reading))
        {
            return;
        }

        var expected = ExpectedUpdatesPerSecond;
        var rate = reading.UpdatesPerSecond;

        // Latched for the session so that a later silent window is assessed as poor, not idle.
        if (reading.Updates > 0)
        {
            _everPublished = true;
        }

        // The raw verdict from Assess passes through the gate, and the gate's output is what gets
        // published.
        var status = _statusGate.Observe(Assess(reading, expected, _everPublished));

        Volatile.Write(ref _health, new IngamePipelineHealthMessage
        {
            Status = status,

            UpdatesPerSecond = Math.Round(rate, 2),

            UpdateMs = Math.Round(reading.Build.P50, 2),
            WorstUpdateMs = Math.Round(reading.Build.P99, 2),

            Connected = (int)store.Channel(PerfMetric.TransportConnections).Gauge,
            Dropped = HealthHistory.DroppedTotal(store),
        });

        // Trends get the rounded p50 build time and rate once per successful reading.
        lock (_trendLock)
        {
            Append(_updateTrend, Math.Round(reading.Build.P50, 2));
            Append(_rateTrend, Math.Round(rate, 2));
        }
    }

    /// <summary>
    /// The slower of the two configured intervals sets the rate. For example, 100 ms state updates
    /// and 250 ms polling give 1000 / 250 = 4 per second; a non-positive interval yields 0, which
    /// Assess treats as no rate expectation.
    /// </summary>
    private double ExpectedUpdatesPerSecond
    {
        get
        {
            var interval = Math.Max(
                _ingameConfig.StateUpdateIntervalInMilliseconds,
                _ingameConfig.PollingIntervalInMilliseconds);

            return interval <= 0 ? 0 : 1000.0 / interval;
        }
    }

    /// <summary>
    /// Good needs at least 85&#160;% of the expected rate, a build p95 under 125&#160;ms and under a quarter of the
    /// expected updates dropped. Degraded tolerates 60&#160;% of the rate, the build deadline and half dropped.
    /// Anything worse is poor; no updates at all is idle until something has been published.
    /// </summary>
    internal static string Assess(HealthReading reading, double expectedPerSecond, bool everPublished)
    {
        // Example: expected 10/s over a 5-second window gives 50 expected updates. With 15 dropped
        // the ratio is 0.3, so the result is not good; a rate of 9/s and a p95 of 100 ms still
        // make it degraded.
        if (reading.Updates == 0)
        {
            return everPublished ? "poor" : "idle";
        }

        double rate = reading.UpdatesPerSecond;

        // Zero expected rate passes both rate checks, and the drop ratio below then stays 0.
        var onSchedule = expectedPerSecond <= 0 || rate >= expectedPerSecond * 0.85;
        var recoverable = expectedPerSecond <= 0 || rate >= expectedPerSecond * 0.6;
        var buildFast = reading.Build.P95 < 125;
        var buildRecoverable = reading.Build.P95 < BuildDeadlineMs;

        var expected = expectedPerSecond * reading.Seconds;
        var dropRatio = expected > 0 ? reading.Dropped / expected : 0;

        if (onSchedule && buildFast && dropRatio < 0.25)
        {
            return "good";
        }

        if (recoverable && buildRecoverable && dropRatio < 0.5)
        {
            return "degraded";
        }

        return "poor";
    }

    /// <summary>
    /// Sends only on a status change or once the telemetry interval has elapsed, and then only if
    /// the one-decimal signature differs. The timestamp and signature are stored before the send,
    /// so the same reading is not sent twice.
    /// </summary>
    private void BroadcastHealthIfDue()
    {
        var health = CurrentHealth;
        var statusChanged = health.Status != _lastBroadcastStatus;
        // A status change goes out at once; anything else waits for the telemetry rate.
        if (!statusChanged && Stopwatch.GetElapsedTime(_lastHealthBroadcast).TotalMilliseconds < _appConfig.TelemetryUpdateRateInMilliseconds)
        {
            return;
        }

        var signature = $"{health.Status}|{health.UpdatesPerSecond:F1}|{health.UpdateMs:F1}|{health.WorstUpdateMs:F1}|{health.Connected}|{health.Dropped}";
        if (signature == _lastHealthSignature)
        {
            return;
        }

        _lastHealthBroadcast = Stopwatch.GetTimestamp();
        _lastHealthSignature = signature;
        _lastBroadcastStatus = health.Status;

        try
        {
            // Nothing is sent when no WebUISocketServer is registered; the returned task is not
            // awaited, so the tick moves on.
            _services.GetService<WebUISocketServer>()?.BroadcastAsync(health);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to broadcast pipeline health");
        }
    }

    /// <summary>
    /// While watched, a fresh detail snapshot is built and sent on every tick.
    /// </summary>
    private void BroadcastDetailIfWatched()
    {
        if (!IsWatched)
        {
            return;
        }

        try
        {
            _services.GetService<WebUISocketServer>()?.BroadcastAsync(BuildDetail());
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to broadcast diagnostics detail");
        }
    }

    /// <summary>
    /// Returns an empty message without a store. Stages and overlays with no samples are skipped,
    /// faults only appear with a non-zero counter, and every resource is listed. Overlays are
    /// ordered by p95, highest first.
    /// </summary>
    public IngameDiagnosticsSnapshotMessage BuildDetail()
    {
        var store = Volatile.Read(ref _store);
        if (store is null)
        {
            return new IngameDiagnosticsSnapshotMessage();
        }

        var health = CurrentHealth;

        // One reusable bucket-count buffer, not one allocation per stage.
        var counts = new long[192];
        var stages = new List<DiagnosticsStageSnapshot>();

        foreach (var (metric, key, kind) in DiagnosticsPresentation.Stages)
        {
            var channel = store.Channel(metric);
            channel.CopyBucketsTo(counts);
            var stats = MetricChannel.StatsFrom(counts, channel.Max);
            if (!stats.HasSamples)
            {
                continue;
            }

            stages.Add(ToStage(key, PerfMetricCatalog.Describe(metric), stats, DiagnosticsPresentation.KindName(kind)));
        }

        var faults = new List<DiagnosticsCounterSnapshot>();
        foreach (var (metric, key) in DiagnosticsPresentation.Faults)
        {
            var total = store.Channel(metric).Counter;
            if (total > 0)
            {
                faults.Add(new DiagnosticsCounterSnapshot { Key = key, Total = total });
            }
        }

        var resources = new List<DiagnosticsResourceSnapshot>();
        foreach (var (metric, key) in DiagnosticsPresentation.Resources)
        {
            var channel = store.Channel(metric);
            resources.Add(new DiagnosticsResourceSnapshot
            {
                Key = key,
                Unit = UnitName(PerfMetricCatalog.Describe(metric).Unit),
                Value = Math.Round(channel.Gauge, 2),
                Peak = Math.Round(channel.Max, 2),
            });
        }

        var overlays = new List<DiagnosticsStageSnapshot>();
        foreach (var field in Enum.GetValues<PerfField>())
        {
            var channel = store.FieldChannel(field);
            channel.CopyBucketsTo(counts);
            var stats = MetricChannel.StatsFrom(counts, channel.Max);
            if (!stats.HasSamples)
            {
                continue;
            }

            overlays.Add(ToStage(DiagnosticsPresentation.FieldKey(field), null, stats));
        }

        // Worst first.
        overlays.Sort((left, right) => right.Slow.CompareTo(left.Slow));

        // Copying the trends under the lock keeps them consistent with a concurrent clear in
        // OnGameStarted.
        lock (_trendLock)
        {
            return new IngameDiagnosticsSnapshotMessage
            {
                Status = health.Status,
                MeasuredSeconds = _gameStartTimestamp == 0
                    ? 0
                    : Math.Round(Stopwatch.GetElapsedTime(_gameStartTimestamp).TotalSeconds, 0),

                Stages = stages,
                Faults = faults,
                Resources = resources,
                Overlays = overlays,

                UpdateTrend = [.._updateTrend],
                RateTrend = [.._rateTrend],
            };
        }
    }

    /// <summary>
    /// Without a descriptor, as for overlays, the unit falls back to "ms"; kind defaults to
    /// "duration".
    /// </summary>
    private static DiagnosticsStageSnapshot ToStage(string key, MetricDescriptor? descriptor, MetricStats stats, string kind = "duration") => new()
    {
        Key = key,
        Unit = descriptor is { } described ? UnitName(described.Unit) : "ms",
        Kind = kind,
        Typical = Math.Round(stats.P50, 2),
        Slow = Math.Round(stats.P95, 2),
        Slowest = Math.Round(stats.P99, 2),
        Peak = Math.Round(stats.Max, 2),
        Samples = stats.Count,
    };

    /// <summary>
    /// Any unit not matched here is reported as "count".
    /// </summary>
    private static string UnitName(MetricUnit unit) => unit switch
    {
        MetricUnit.Milliseconds => "ms",
        MetricUnit.Bytes => "bytes",
        MetricUnit.BytesPerSecond => "bytesPerSecond",
        MetricUnit.Percent => "percent",
        _ => "count",
    };

    public void Dispose()
    {
        // Only the cancellation source is disposed; it is null when diagnostics never started.
        _cts?.Dispose();
    }
}
