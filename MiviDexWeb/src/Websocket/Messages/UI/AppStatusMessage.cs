/*
 * Defines the JSON payloads sent to websocket clients for app status and asset-cache job progress.
 * AppStatusMessage holds one phase snapshot each for pregame, ingame, postgame and replay, plus an
 * asset-cache snapshot and a lifecycle snapshot. Every nested part is created up front, so any
 * part a sender leaves out still serializes with its defaults rather than as null.
 * AssetCacheJobSnapshotMessage is normally filled by FromSnapshot, which copies a CacheJobSnapshot
 * field by field and turns its enums into text. Each message class reports its kind through a
 * fixed Type string.
 */
using System;
using System.Text.Json.Serialization;
using MiviDex.Common.CommunityDragon.V2;
using MiviDex.Common.Http.WS;
using MiviDex.GameLib.Ingame;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class AppStatusPhaseErrorSnapshot
    {
        /// <summary>
        /// These string defaults are what clients see for any snapshot part the sender leaves
        /// unset.
        /// </summary>
        public string Kind { get; init; } = "unknown";

        public string? Detail { get; init; }

        public long OccurredAt { get; init; }
    }

    /// <summary>
    /// One shape shared by all four phases of AppStatusMessage, so each phase reports state,
    /// source, game state and error in the same way.
    /// </summary>
    public class AppStatusPhaseSnapshot
    {
        public string State { get; init; } = "inactive";

        public string Source { get; init; } = "none";

        /// <summary>
        /// Sent as a number. A null state stays null, and the phase's own State string describes
        /// it.
        /// </summary>
        [JsonConverter(typeof(JsonNumberEnumConverter<GameState>))]
        public GameState? GameState { get; init; }

        /// <summary>
        /// Optional: a phase carries no error object unless the sender sets one.
        /// </summary>
        public AppStatusPhaseErrorSnapshot? Error { get; init; }
    }

    public class AppStatusAssetCacheSnapshot
    {
        public string State { get; init; } = "idle";

        public string? Operation { get; init; }

        public string? Version { get; init; }

        public string? ErrorMessage { get; init; }
    }

    public class AppStatusLifecycleSnapshot
    {
        public string State { get; init; } = "ready";

        public string? Message { get; init; }
    }

    public class AppStatusMessage : IWebsocketMessage
    {
        /// <summary>
        /// Has no setter, so every instance reports the same kind and a sender cannot change it.
        /// </summary>
        public string Type => "appStatus";

        /// <summary>
        /// Each phase gets its own new instance, so by default the four phases never share one
        /// snapshot object.
        /// </summary>
        public AppStatusPhaseSnapshot Pregame { get; init; } = new();

        public AppStatusPhaseSnapshot Ingame { get; init; } = new();

        public AppStatusPhaseSnapshot Postgame { get; init; } = new();

        public AppStatusPhaseSnapshot Replay { get; init; } = new();

        public AppStatusAssetCacheSnapshot AssetCache { get; init; } = new();

        public AppStatusLifecycleSnapshot Lifecycle { get; init; } = new();
    }

    public sealed class AssetCacheJobSnapshotMessage : IWebsocketMessage
    {
        public string Type => "assetCacheJobSnapshot";

        /// <summary>
        /// An unset job id serializes as an empty string, not as null.
        /// </summary>
        public string JobId { get; init; } = "";

        public long Sequence { get; init; }

        public string? Version { get; init; }

        /// <summary>
        /// Defaults use nameof, so an unset message carries the same member names that ToString
        /// gives in FromSnapshot.
        /// </summary>
        public string Trigger { get; init; } = nameof(CacheJobTrigger.Startup);

        public string State { get; init; } = nameof(CacheJobState.Idle);

        public string Phase { get; init; } = nameof(CacheJobPhase.None);

        public string Readiness { get; init; } = nameof(CacheReadiness.Unknown);

        public string? AssetType { get; init; }

        public int CompletedAssets { get; init; }

        public int TotalAssets { get; init; }

        public bool IsTotalExact { get; init; }

        /// <summary>
        /// FromSnapshot passes nullable values through unchanged, so a missing progress figure or
        /// estimate reaches clients as null rather than as zero.
        /// </summary>
        public double? ProgressPercent { get; init; }

        public double ElapsedMs { get; init; }

        public double? EstimatedRemainingMs { get; init; }

        public int FailedAssets { get; init; }

        public string? CurrentFile { get; init; }

        public string? ErrorCode { get; init; }

        public string? ErrorDetail { get; init; }

        public bool Retryable { get; init; }

        /// <summary>
        /// FromSnapshot copies both timestamps as given and does no time-zone conversion.
        /// </summary>
        public DateTime StartedAtUtc { get; init; }

        public DateTime UpdatedAtUtc { get; init; }

        /// <summary>
        /// Enums are flattened with ToString, so clients get member names such as "Idle" rather
        /// than numbers. A null AssetType stays null instead of becoming text.
        /// </summary>
        public static AssetCacheJobSnapshotMessage FromSnapshot(CacheJobSnapshot snapshot)
        {
            // The initializer must list every field, because any field added to the message but
            // left out here keeps its default value.
            return new AssetCacheJobSnapshotMessage
            {
                JobId = snapshot.JobId,
                Sequence = snapshot.Sequence,
                Version = snapshot.Version,
                Trigger = snapshot.Trigger.ToString(),
                State = snapshot.State.ToString(),
                Phase = snapshot.Phase.ToString(),
                Readiness = snapshot.Readiness.ToString(),
                AssetType = snapshot.AssetType?.ToString(),
                CompletedAssets = snapshot.CompletedAssets,
                TotalAssets = snapshot.TotalAssets,
                IsTotalExact = snapshot.IsTotalExact,
                ProgressPercent = snapshot.ProgressPercent,
                ElapsedMs = snapshot.ElapsedMs,
                EstimatedRemainingMs = snapshot.EstimatedRemainingMs,
                FailedAssets = snapshot.FailedAssets,
                CurrentFile = snapshot.CurrentFile,
                ErrorCode = snapshot.ErrorCode,
                ErrorDetail = snapshot.ErrorDetail,
                Retryable = snapshot.Retryable,
                StartedAtUtc = snapshot.StartedAtUtc,
                UpdatedAtUtc = snapshot.UpdatedAtUtc
            };
        }
    }
}
