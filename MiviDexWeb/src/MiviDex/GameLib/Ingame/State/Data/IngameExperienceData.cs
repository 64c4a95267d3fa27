namespace MiviDex.GameLib.Ingame.State.Data;

/// <summary>
/// A player's experience between the total of the current level's start and the next level's.
/// </summary>
public record IngameExperienceData(float LevelStart, float Current, float NextLevel);
