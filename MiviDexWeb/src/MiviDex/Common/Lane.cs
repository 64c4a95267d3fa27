namespace MiviDex.Common;

/// <summary>
/// A player's position on the map, in team order (the slot index within a team).
/// </summary>
public enum Lane
{
    Top = 0,
    Jungle = 1,
    Mid = 2,
    Adc = 3,
    Support = 4
}
