namespace MiviDex.Common.Style;

/// <summary>
/// Whether the pregame overlays show the champions' statistics, and as an overview.
/// </summary>
public enum HeroStatsDisplayMode
{
    None,
    Overview
}
