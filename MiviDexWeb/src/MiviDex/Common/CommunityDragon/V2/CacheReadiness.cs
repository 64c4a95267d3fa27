namespace MiviDex.Common.CommunityDragon.V2;

/// <summary>
/// Whether the job's version can be served from the cache.
/// </summary>
public enum CacheReadiness
{
    Unknown,
    Missing,
    Partial,
    Ready
}
