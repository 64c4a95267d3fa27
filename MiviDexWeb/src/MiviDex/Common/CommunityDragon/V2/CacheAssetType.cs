namespace MiviDex.Common.CommunityDragon.V2;

/// <summary>
/// The kind of file a job is fetching.
/// </summary>
public enum CacheAssetType
{
    ChampionSummary,
    ChampionIcon,
    /// <summary>The summoner spell, rune and champion files.</summary>
    GameData,
    /// <summary>A champion spell, summoner spell or rune icon.</summary>
    GameIcon
}
