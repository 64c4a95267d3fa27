using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NordeTec.Telemetry;
using MiviDex.Common.Diagnostics;
using MiviDex.Web.Config;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.Diagnostics;

/// <summary>
/// Turns each completed game's measurements into <b>one</b> telemetry event.
///
/// <para>Each period's distribution is reduced on the machine to a fixed set of percentiles, and
/// every number is rounded rather than carried at full precision.</para>
///
/// <para><b>What goes up.</b> The schema, the game length, the players' display names, and fields
/// per tracked quantity. There is no clue, no board state, and no session or request identifier:
/// this is diagnostics about how the build behaves, not about what anyone is playing.</para>
/// </summary>
public sealed class PerfDiagnosticsExportService : BackgroundService
{
    private readonly ILogger<PerfDiagnosticsExportService> logger;
    private readonly PerfDiagnosticsConfig config;
    private readonly PerfDiagnosticsService diagnostics;
    private readonly IServiceProvider serviceProvider;

    /// <summary>The telemetry event name. One event per game, so a query on this name and
    /// <c>schema = 1</c> is never mixed with whatever a later schema introduces.</summary>
    internal const string EventName = "ingame_perf";

    /// <summary>Bumped if a field is renamed, because the numbers under the old names no longer mean
    /// that quantity.</summary>
    internal const int SchemaVersion = 1;

    /// <summary>Periods shorter than this produce percentiles over only a handful of windows, and
    /// would pad the dataset with noise rather than measurement.</summary>
    private const double MinimumMeasuredSeconds = 60;

    public PerfDiagnosticsExportService(
        ILogger<PerfDiagnosticsExportService> logger,
        PerfDiagnosticsConfig config,
        PerfDiagnosticsService diagnostics,
        IServiceProvider serviceProvider)
    {
        this.logger = logger;
        this.config = config;
        this.diagnostics = diagnostics;
        this.serviceProvider = serviceProvider;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Games are handled one at a time, in arrival order; the loop ends when the channel
        // completes or the stopping token is cancelled.
        await foreach (CompletedGameMeasurements completed in diagnostics.CompletedGames.ReadAllAsync(stoppingToken))
        {
            try
            {
                Export(completed);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed per game, so one bad game does not stop the
                // export of later ones.
                logger.LogError(ex, "Failed to summarise game measurements");
            }
        }
    }

    private void Export(CompletedGameMeasurements completed)
    {
        // Exactly 60 seconds is exported; 59.9 is skipped. A disabled export drops the game, and
        // it is never queued for later.
        if (!config.ExportEnabled || completed.MeasuredSeconds < MinimumMeasuredSeconds)
        {
            return;
        }

        // Resolved lazily, so the service can start before the telemetry client exists in the
        // container.
        NordeTecTelemetryClient? telemetry = serviceProvider.GetService<NordeTecTelemetryClient>();
        // With no telemetry client registered, the game is dropped without a log entry.
        if (telemetry is null)
        {
            return;
        }

        telemetry.Track(EventName, BuildPayload(completed));
    }

    /// <summary>
    /// Builds the event fields: a schema, the period length, the display names of the players, and
    /// the fields per tracked quantity. A period with no player names carries no names at all, so
    /// it is still one unsplit population.
    /// </summary>
    internal static Dictionary<string, object> BuildPayload(CompletedGameMeasurements completed)
    {
        Dictionary<string, object> fields = new()
        {
            ["schema"] = SchemaVersion,
            ["measured_seconds"] = Math.Round(completed.MeasuredSeconds, 0),
        };

        // Emitted after the two scalars so a dump reads with the period's shape above the tables.
        // Omitted when no players were named.
        if (completed.Players.Count > 0)
        {
            // Copies the names into a new array, so the payload holds its own snapshot of the
            // list.
            fields["players"] = completed.Players.ToArray();
        }

        // The stats buffer is built once per export and reused across channels.
        long[] stats = new long[192];

        foreach (MetricDescriptor descriptor in PerfMetricCatalog.All)
        {
            MetricChannel channel = completed.Store.Channel(descriptor.Metric);
            switch (descriptor.Kind)
            {
                case MetricKind.Counter:
                    long counter = channel.Counter;
                    // A zero counter is left out, so a missing counter key reads as zero.
                    if (counter > 0)
                    {
                        fields[descriptor.ExportKey] = counter;
                    }
                    break;

                case MetricKind.Gauge:
                    // A gauge reports only its peak, such as 3.14159 sent as 3.14.
                    fields[descriptor.ExportKey + "_max"] = Math.Round(channel.Max, 2);
                    break;

                default:
                    channel.CopyBucketsTo(stats);
                    MetricStats percentiles = MetricChannel.StatsFrom(stats, channel.Max);
                    // A quantity with no samples adds no keys at all, rather than zeros.
                    if (percentiles.HasSamples)
                    {
                        // Suffixes so a query can name the percentile, and the sample count
                        // alongside so a percentile over three samples is visibly one.
                        fields[descriptor.ExportKey + "_p50"] = Math.Round(percentiles.P50, 2);
                        fields[descriptor.ExportKey + "_p95"] = Math.Round(percentiles.P95, 2);
                        fields[descriptor.ExportKey + "_p99"] = Math.Round(percentiles.P99, 2);
                        fields[descriptor.ExportKey + "_max"] = Math.Round(percentiles.Max, 2);
                        fields[descriptor.ExportKey + "_n"] = percentiles.Count;
                    }
                    break;
            }
        }

        // The slowest of the per-field histograms, named by the field; the value is its p95.
        AppendSlowestOverlay(completed.Store, stats, fields);

        return fields;
    }

    /// <summary>Names the overlay field with the highest per-field p95, and reports that p95.</summary>
    private static void AppendSlowestOverlay(PerfStore store, long[] buckets, Dictionary<string, object> payload)
    {
        // Starting at zero means only a positive p95 can win. On ties, the field that comes first
        // in enum order is kept.
        double slowest = 0;
        PerfField? slowestField = null;
        foreach (PerfField field in Enum.GetValues<PerfField>())
        {
            MetricChannel channel = store.FieldChannel(field);
            // Reuses the payload's stats buffer, so each field is summarised before the next copy.
            channel.CopyBucketsTo(buckets);
            MetricStats stats = MetricChannel.StatsFrom(buckets, channel.Max);
            if (stats.HasSamples && stats.P95 > slowest)
            {
                slowest = stats.P95;
                slowestField = field;
            }
        }

        // When no field had samples with a positive p95, both overlay keys are omitted.
        if (slowestField is not null)
        {
            payload["slowest_overlay"] = slowestField.Value.ToString();
            payload["slowest_overlay_p95"] = Math.Round(slowest, 2);
        }
    }
}
