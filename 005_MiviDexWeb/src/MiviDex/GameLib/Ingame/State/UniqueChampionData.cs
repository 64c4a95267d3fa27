namespace MiviDex.GameLib.Ingame.State;

/// <summary>
/// Game rules the overlays need beside the snapshot: the experience a champion needs for a level.
/// </summary>
public sealed class UniqueChampionData
{
    public const int MaxLevel = 18;

    /// <summary>
    /// Level 2 takes 280 experience and every further level 100 more than the one before.
    /// </summary>
    private const float FirstLevelUpExperience = 280f;
    private const float LevelUpIncrease = 100f;

    /// <summary>
    /// The total experience a champion has at the start of the level (0 for level 1); levels past
    /// the last count as the last.
    /// </summary>
    public float GetXpNeededForLevel(int level)
    {
        var levelUps = Math.Clamp(level, 1, MaxLevel) - 1;
        return levelUps * FirstLevelUpExperience + LevelUpIncrease * levelUps * (levelUps - 1) / 2f;
    }
}
