namespace MiviDex.GameLib.Ingame.State.Data;

/// <summary>
/// The stacks a champion gathers over the game (its buff in the game files and the count).
/// </summary>
public record ChampionStacksData(string BuffName, int Stacks);
