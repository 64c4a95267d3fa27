namespace MiviDex.Common.CommunityDragon.V2;

/// <summary>
/// The state of the current (or last) asset cache job. Sequence grows with every change, so a
/// client can drop a snapshot older than the one it holds.
/// </summary>
public sealed record CacheJobSnapshot
{
    public string JobId { get; init; } = "";
    public long Sequence { get; init; }
    public string? Version { get; init; }
    public CacheJobTrigger Trigger { get; init; } = CacheJobTrigger.Startup;
    public CacheJobState State { get; init; } = CacheJobState.Idle;
    public CacheJobPhase Phase { get; init; } = CacheJobPhase.None;
    public CacheReadiness Readiness { get; init; } = CacheReadiness.Unknown;
    public CacheAssetType? AssetType { get; init; }
    public int CompletedAssets { get; init; }
    public int TotalAssets { get; init; }
    public bool IsTotalExact { get; init; }
    public double? ProgressPercent => TotalAssets > 0 ? 100.0 * CompletedAssets / TotalAssets : null;
    public double ElapsedMs => State == CacheJobState.Running
        ? (DateTime.UtcNow - StartedAtUtc).TotalMilliseconds
        : (UpdatedAtUtc - StartedAtUtc).TotalMilliseconds;
    /// <summary>
    /// Extrapolated from the pace so far; null until the first asset is done.
    /// </summary>
    public double? EstimatedRemainingMs => CompletedAssets > 0 && TotalAssets > CompletedAssets
        ? ElapsedMs / CompletedAssets * (TotalAssets - CompletedAssets)
        : null;
    public int FailedAssets { get; init; }
    public string? CurrentFile { get; init; }
    public string? ErrorCode { get; init; }
    public string? ErrorDetail { get; init; }
    public bool Retryable { get; init; }
    public DateTime StartedAtUtc { get; init; }
    public DateTime UpdatedAtUtc { get; init; }

    public bool IsActive => State == CacheJobState.Running;
}
