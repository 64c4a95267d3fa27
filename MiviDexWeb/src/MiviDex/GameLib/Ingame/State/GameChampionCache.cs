using MiviDex.Common.Data;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.GameLib.Ingame.State;

/// <summary>
/// The champion data of one game's heroes, for the game's version (the latest cached version where
/// that one is not cached), so each lookup during the game does not search every version again.
/// </summary>
public sealed class GameChampionCache
{
    private readonly Lock _lock = new();
    private readonly Dictionary<string, ChampionData> _champions = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Loads the heroes' champions that are not loaded yet.
    /// </summary>
    public void Initialize(string gameVersion, IEnumerable<AIHeroClient> heroes)
    {
        lock (_lock)
        {
            foreach (var identifier in heroes.Select(hero => hero.Common.Identifier).OfType<string>())
            {
                if (_champions.ContainsKey(identifier))
                    continue;
                if (ChampionDataCache.GetChampionData(gameVersion, identifier) is { } champion)
                    _champions[identifier] = champion;
            }
        }
    }

    public ChampionData? Get(string identifier)
    {
        lock (_lock) return _champions.GetValueOrDefault(identifier);
    }

    /// <summary>
    /// The champion's spell whose icon has that file name (case ignored), from the loaded champion.
    /// </summary>
    public ChampionAbilityData? FindAbilityAssetByIcon(string identifier, string iconName) =>
        Get(identifier)?.Spells.FirstOrDefault(spell => spell.IconName.Equals(iconName, StringComparison.OrdinalIgnoreCase));
}
