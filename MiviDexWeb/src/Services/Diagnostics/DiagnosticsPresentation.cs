using System;
using System.Collections.Generic;
using System.Linq;
using MiviDex.Common.Diagnostics;

namespace MiviDex.Web.Services.Diagnostics
{
    /// <summary>
    /// Fixed, authored ordering of the diagnostics fields for the health overview. Every name has exactly one destination: Stages are the time and frequency measurements, Faults are every drop site and failure, Resources are the client's own observation of itself, and Overlays is explicitly table order.
    /// </summary>
    internal static class DiagnosticsPresentation
    {
        /// <summary>
        /// The kind tells the presentation how to read a stage's numbers: a time per step, a time
        /// between updates, or a size.
        /// </summary>
        internal enum StageKind { Duration, Cadence, Size }

        internal static string KindName(StageKind kind)
        {
            // Any kind not named falls back to "duration".
            return kind switch
            {
                StageKind.Cadence => "cadence",
                StageKind.Size => "size",
                _ => "duration",
            };
        }

        /// <summary>
        /// An overlay's wire name.
        /// </summary>
        internal static string FieldKey(PerfField field)
        {
            // Fields without an explicit wire name fall back to the enum member's own name.
            return field switch
            {
                PerfField.Scoreboard => "scoreboard",
                PerfField.TeamTabs => "teamTabs",
                PerfField.BottomBar => "bottomBar",
                PerfField.Inhibitors => "inhibitors",
                PerfField.DamageGraph => "damageGraph",
                PerfField.TeamfightDamage => "teamfightDamage",
                PerfField.GoldGraph => "goldGraph",
                PerfField.SideInfo => "sideInfo",
                PerfField.Runes => "runes",
                PerfField.DamageRecap => "damageRecap",
                PerfField.DamageSplit => "damageSplit",
                PerfField.GoldEfficiency => "goldEfficiency",
                PerfField.TeamfightTimeline => "teamfightTimeline",
                PerfField.ObjectiveDamage => "objectiveDamage",
                PerfField.KillParticipation => "killParticipation",
                PerfField.DamageComposition => "damageComposition",
                PerfField.DamageFlow => "damageFlow",
                PerfField.Skins => "skins",
                PerfField.ChampionDetail => "championDetail",
                _ => field.ToString(),
            };
        }

        /// <summary>
        /// The GameData pipeline then the overlay pipeline, followed by their cadences and the overlay size.
        /// </summary>
        internal static readonly (PerfMetric Metric, string Key, StageKind Kind)[] Stages =
        {
            (PerfMetric.GameDataPrepare, "gameDataPrepare", StageKind.Duration),
            (PerfMetric.StateProcessing, "stateProcessing", StageKind.Duration),
            (PerfMetric.OverlayBuild, "overlayBuild", StageKind.Duration),
            (PerfMetric.RecordLookup, "recordLookup", StageKind.Duration),
            (PerfMetric.OverlayPrepare, "overlayPrepare", StageKind.Duration),
            (PerfMetric.EngineUpdate, "totalPerUpdate", StageKind.Duration),
            (PerfMetric.GameDataInterval, "gameDataInterval", StageKind.Cadence),
            (PerfMetric.OverlayInterval, "overlayInterval", StageKind.Cadence),
            (PerfMetric.OverlaySize, "overlaySize", StageKind.Size),
        };

        /// <summary>
        /// Every place a measurement was dropped or a write failed.
        /// </summary>
        internal static readonly (PerfMetric Metric, string Key)[] Faults =
        {
            (PerfMetric.OverlaySkipped, "updatesSkipped"),
            (PerfMetric.OverlayTooSlow, "updatesTooSlow"),
            (PerfMetric.OverlayFailed, "updatesFailed"),
            (PerfMetric.OverlayCancelled, "updatesCancelled"),
            (PerfMetric.OverlayBlocked, "updatesBlocked"),
            (PerfMetric.GameDataBusy, "processingOverran"),
            (PerfMetric.GameDataStalled, "processingStalled"),
            (PerfMetric.SendFailed, "deliveryFailed"),
            (PerfMetric.GameDataDropped, "gameDataDropped"),
        };

        /// <summary>
        /// The client's own observation of its resources.
        /// </summary>
        internal static readonly (PerfMetric Metric, string Key)[] Resources =
        {
            (PerfMetric.MemoryUsed, "memoryUsed"),
            (PerfMetric.MemoryManaged, "memoryManaged"),
            (PerfMetric.MemoryLargeItems, "memoryLargeItems"),
            (PerfMetric.MemoryChurn, "memoryChurn"),
            (PerfMetric.MemoryUpkeep, "memoryUpkeep"),
            (PerfMetric.ProcessorTime, "processorUse"),
            (PerfMetric.PendingUpdates, "workBacklog"),
            (PerfMetric.OverlayHubConnections, "overlaysConnected"),
        };
    }

    /// <summary>
    /// These key lists follow the array order above, so reordering an entry in those arrays changes
    /// the order shown in the health overview.
    /// </summary>
    public static class DiagnosticsPresentationKeys
    {
        public static IReadOnlyList<string> Stages { get; } = new List<string>(DiagnosticsPresentation.Stages.Select(entry => entry.Key));
        public static IReadOnlyList<string> Faults { get; } = new List<string>(DiagnosticsPresentation.Faults.Select(entry => entry.Key));
        public static IReadOnlyList<string> Resources { get; } = new List<string>(DiagnosticsPresentation.Resources.Select(entry => entry.Key));
        /// <summary>
        /// PerfField order, so the list already reflects the overlays table.
        /// </summary>
        public static IReadOnlyList<string> Overlays { get; } = new List<string>(Enum.GetValues<PerfField>().Select(DiagnosticsPresentation.FieldKey));
    }

    /// <summary>
    /// Keeps the last few snapshots of game-store samplers, so a change can be derived from a consistent pair rather than differencing the samplers at their own unsynchronized cadences.
    /// </summary>
    internal sealed class HealthHistory
    {
        internal const int Slots = 6;
        private const int BucketCount = 192;
        private readonly long[][] _build = new long[Slots][];
        private readonly long[] _updates = new long[Slots];
        private readonly long[] _dropped = new long[Slots];
        private readonly long[] _stamps = new long[Slots];
        // The overlay-interval buckets are only needed to count how many updates there were, and that number is kept rather than the distribution. The same scratch array also serves the build comparison.
        private readonly long[] _scratch = new long[BucketCount];
        private int _next;
        private int _filled;

        public HealthHistory()
        {
            for (var i = 0; i < Slots; i++)
            {
                _build[i] = new long[BucketCount];
            }
        }

        /// <summary>
        /// Only the indices are reset; stale slot contents are overwritten before they can be read
        /// again because TryRead needs two fresh samples.
        /// </summary>
        public void Clear()
        {
            _next = 0;
            _filled = 0;
        }

        /// <summary>
        /// Records one snapshot of the store's samplers.
        /// </summary>
        public void Sample(PerfStore store, long timestamp)
        {
            // The build buckets go into the slot about to be overwritten, so each slot keeps its
            // own copy rather than a reference to the store's live buckets.
            store.Channel(PerfMetric.OverlayBuild).CopyBucketsTo(_build[_next]);
            store.Channel(PerfMetric.OverlayInterval).CopyBucketsTo(_scratch);
            // The count of updates is the sum of all interval buckets, since each update adds one
            // interval sample.
            long frames = 0;
            for (var index = 0; index < _scratch.Length; index++)
            {
                frames += _scratch[index];
            }
            _updates[_next] = frames;
            _dropped[_next] = DroppedTotal(store);
            _stamps[_next] = timestamp;
            // _next wraps at Slots, and _filled stops growing at Slots, which is what tells
            // TryRead whether the ring has wrapped.
            _next = (_next + 1) % Slots;
            _filled = Math.Min(_filled + 1, Slots);
        }

        /// <summary>
        /// Only skipped, too-slow and failed overlay updates count as dropped here; the other
        /// faults are not included.
        /// </summary>
        internal static long DroppedTotal(PerfStore store)
        {
            return store.Channel(PerfMetric.OverlaySkipped).Counter
                + store.Channel(PerfMetric.OverlayTooSlow).Counter
                + store.Channel(PerfMetric.OverlayFailed).Counter;
        }

        /// <summary>
        /// Reads out the most recent window against the oldest snapshot, or says there is no window yet. Nothing is reported until two snapshots have been taken and the span between them is positive.
        /// </summary>
        public bool TryRead(out HealthReading reading)
        {
            reading = default;
            if (_filled < 2)
            {
                return false;
            }
            var newest = (_next - 1 + Slots) % Slots;
            // Until the ring has wrapped, slot zero is the first snapshot; once full, the slot
            // about to be overwritten is the oldest. With six slots and _next at 2, newest is 1
            // and oldest is 2.
            var oldest = _filled < Slots ? 0 : _next;
            // Stamps are Stopwatch timestamps, so the span is measured between the oldest and
            // newest snapshot, not from now.
            var span = System.Diagnostics.Stopwatch.GetElapsedTime(_stamps[oldest], _stamps[newest]).TotalSeconds;
            // A zero or negative span would make any per-second rate meaningless, so no reading is
            // produced.
            if (span <= 0.0)
            {
                return false;
            }
            var newBuild = _build[newest];
            var oldBuild = _build[oldest];
            // Buckets are cumulative, so subtracting the oldest copy from the newest leaves only
            // the builds inside the window; the scratch array is reused for this difference.
            for (var index = 0; index < _scratch.Length; index++)
            {
                _scratch[index] = newBuild[index] - oldBuild[index];
            }
            // Updates and drops are differenced the same way, so every figure covers the same pair
            // of snapshots.
            reading = new HealthReading(span, _updates[newest] - _updates[oldest], MetricChannel.StatsFrom(_scratch, 0.0), _dropped[newest] - _dropped[oldest]);
            return true;
        }
    }
}
