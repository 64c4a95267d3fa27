namespace MiviDex.Common.Diagnostics;

/// <summary>
/// The overlay parts whose build time is measured on its own, one histogram each.
/// </summary>
public enum PerfField
{
    Scoreboard,
    TeamTabs,
    BottomBar,
    Inhibitors,
    DamageGraph,
    TeamfightDamage,
    GoldGraph,
    SideInfo,
    Runes,
    DamageRecap,
    DamageSplit,
    GoldEfficiency,
    TeamfightTimeline,
    ObjectiveDamage,
    KillParticipation,
    DamageComposition,
    DamageFlow,
    Skins,
    ChampionDetail,
}
