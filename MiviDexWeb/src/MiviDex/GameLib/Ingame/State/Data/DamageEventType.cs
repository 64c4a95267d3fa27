namespace MiviDex.GameLib.Ingame.State.Data;

/// <summary>
/// The kind of a damage event. Callers name some kinds by two names; those share one value.
/// </summary>
public enum DamageEventType
{
    /// <summary>A player died; the recap shows the damage taken.</summary>
    PlayerDeath = 0,
    Damage = PlayerDeath,

    /// <summary>An objective (dragon, baron, herald, tower) was taken.</summary>
    ObjectiveKill = 1,
    Objective = ObjectiveKill,

    /// <summary>A teamfight the caster tracked from its start to its end.</summary>
    Teamfight = 2
}
