/*
 * Holds one in-game diagnostics snapshot, sent as "ingame-diagnostics": named timing stages, fault
 * counters, resource readings, per-overlay stages and two trend series. Every list property starts
 * empty, so an idle snapshot serializes with empty arrays rather than nulls.
 */
using MiviDex.Common.Http.WS;
using System.Collections.Generic;

namespace MiviDex.Web.Websocket.Messages.UI
{
    /// <summary>
    /// Timing figures for one keyed stage. Unit defaults to "ms" and Kind to "duration", so callers
    /// set them only for other kinds of measurement.
    /// </summary>
    public class DiagnosticsStageSnapshot
    {
        public string Key { get; init; } = string.Empty;

        public double Typical { get; init; }

        public double Slow { get; init; }

        public double Slowest { get; init; }

        public double Peak { get; init; }

        public long Samples { get; init; }

        public string Unit { get; init; } = "ms";

        public string Kind { get; init; } = "duration";
    }

    public class DiagnosticsCounterSnapshot
    {
        public string Key { get; init; } = string.Empty;

        public long Total { get; init; }
    }

    /// <summary>
    /// A current value and its peak for one keyed resource, measured in bytes unless Unit is set.
    /// </summary>
    public class DiagnosticsResourceSnapshot
    {
        public string Key { get; init; } = string.Empty;

        public double Value { get; init; }

        public double Peak { get; init; }

        public string Unit { get; init; } = "bytes";
    }

    public class IngameDiagnosticsSnapshotMessage : IWebsocketMessage
    {
        public string Type => "ingame-diagnostics";

        public string Status { get; init; } = "idle";

        public double MeasuredSeconds { get; init; }

        public List<DiagnosticsStageSnapshot> Stages { get; init; } = new();

        public List<DiagnosticsCounterSnapshot> Faults { get; init; } = new();

        public List<DiagnosticsResourceSnapshot> Resources { get; init; } = new();

        public List<DiagnosticsStageSnapshot> Overlays { get; init; } = new();

        public List<double> UpdateTrend { get; init; } = new();

        public List<double> RateTrend { get; init; } = new();
    }
}
