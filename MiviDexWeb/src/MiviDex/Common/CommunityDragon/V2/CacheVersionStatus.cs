namespace MiviDex.Common.CommunityDragon.V2;

/// <summary>
/// The state of one cached game version.
/// </summary>
public enum CacheVersionStatus
{
    NotCached,
    Downloading,
    Verified,
    Failed
}
