namespace MiviDex.Common.Style.Shared;

/// <summary>
/// Which champion picture an icon shows.
/// </summary>
public enum ChampionIconType
{
    Storage,
    Round,

    // The other spelling the style files use.
    ROUND = Round
}
