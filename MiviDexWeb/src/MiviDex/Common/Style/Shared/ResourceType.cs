namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The kinds of bar a champion shows, each with its own ProgressBarStyle in the tab overlay.
/// FallbackResource styles a resource that has no style of its own.
/// </summary>
public enum ResourceType
{
    None,
    Mana,
    Energy,
    Shield,
    Rage,
    Fury,
    Ferocity,
    Grit,
    Courage,
    BloodWell,
    Health,
    HealthShieldCombined,
    FallbackResource
}
