using MiviDex.GameLib.Ingame.State.Data;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.GameLib.Ingame.State;

/// <summary>
/// Game rules the overlays need beside the snapshot: the experience a champion needs for a level,
/// and the stacks the champions that gather stacks over the game hold.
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
    /// The buff (in the game files) whose count is the champion's stacks, by champion.
    /// </summary>
    private static readonly Dictionary<string, string> StackBuffs = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Nasus"] = "NasusQStacks",
        ["Veigar"] = "VeigarPhenomenalEvilPower",
        ["Senna"] = "SennaPassiveStacks",
        ["Thresh"] = "ThreshPassiveSoulsGain",
        ["Kindred"] = "kindredmarkofthekindredstackcounter",
        ["Smolder"] = "SmolderQPassive",
    };

    /// <summary>
    /// The total experience a champion has at the start of the level (0 for level 1); levels past
    /// the last count as the last.
    /// </summary>
    public float GetXpNeededForLevel(int level)
    {
        var levelUps = Math.Clamp(level, 1, MaxLevel) - 1;
        return levelUps * FirstLevelUpExperience + LevelUpIncrease * levelUps * (levelUps - 1) / 2f;
    }

    /// <summary>
    /// The hero's stacks when its champion gathers stacks; false for other champions. A champion
    /// whose stack buff is not on the hero yet holds 0 stacks.
    /// </summary>
    public bool TryGetStacksForChampion(AIHeroClient hero, out ChampionStacksData? stacks)
    {
        stacks = null;
        if (hero.Common.Identifier is not { } champion || !StackBuffs.TryGetValue(champion, out var buffName))
            return false;

        var buff = hero.Buffs?.FirstOrDefault(b => string.Equals(b.Name, buffName, StringComparison.OrdinalIgnoreCase));
        stacks = new ChampionStacksData(buffName, buff?.Count ?? 0);
        return true;
    }
}
