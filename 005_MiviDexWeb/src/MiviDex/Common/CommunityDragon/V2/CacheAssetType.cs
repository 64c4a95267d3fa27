namespace MiviDex.Common.CommunityDragon.V2;

/// <summary>
/// The kind of file a job is fetching.
/// </summary>
public enum CacheAssetType
{
    ChampionSummary,
    ChampionIcon
}
