namespace MiviDex.GameLib.Ingame.State.Data;

/// <summary>
/// A hero's spell slots as the game numbers them: the abilities Q W E R, then the summoner spells D F.
/// </summary>
public enum SpellSlotIndex : short
{
    Q = 0,
    W = 1,
    E = 2,
    R = 3,
    D = 4,
    F = 5
}
