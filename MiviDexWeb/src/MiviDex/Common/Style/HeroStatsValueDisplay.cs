namespace MiviDex.Common.Style;

/// <summary>
/// How the pregame overlays show the value of a champion statistic; None shows no value.
/// </summary>
public enum HeroStatsValueDisplay
{
    None
}
