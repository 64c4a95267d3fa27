using System.Collections.Concurrent;

namespace MiviDex.Common.Data;

/// <summary>
/// The champions of every cached game version, keyed by alias (case ignored). The asset cache
/// fills it; AllLatest is the newest version's set.
/// </summary>
public static class ChampionDataCache
{
    public static ConcurrentDictionary<StringVersion, Dictionary<string, ChampionData>> AllByVersion { get; } = new();

    public static Dictionary<string, ChampionData> AllLatest { get; private set; } = new(StringComparer.OrdinalIgnoreCase);

    public static void SetVersion(StringVersion version, IEnumerable<ChampionData> champions)
    {
        var byAlias = new Dictionary<string, ChampionData>(StringComparer.OrdinalIgnoreCase);
        foreach (var champion in champions)
            byAlias.TryAdd(champion.Alias, champion);
        AllByVersion[version] = byAlias;
        UpdateLatest();
    }

    public static void RemoveVersion(StringVersion version)
    {
        AllByVersion.TryRemove(version, out _);
        UpdateLatest();
    }

    /// <summary>
    /// The champion of that version ("14.23" or "14.23.1"), or of the latest version where that
    /// version is not cached.
    /// </summary>
    public static ChampionData? GetChampionData(string? version, string? identifier)
    {
        if (identifier == null)
            return null;
        var champions = StringVersion.TryParse(version, out var parsed) && AllByVersion.TryGetValue(parsed, out var set)
            ? set
            : AllLatest;
        return champions.GetValueOrDefault(identifier);
    }

    public static ChampionData? GetChampionById(int id) => AllLatest.Values.FirstOrDefault(c => c.Id == id);

    private static void UpdateLatest()
    {
        var latest = AllByVersion.Keys.DefaultIfEmpty().Max();
        AllLatest = latest != null && AllByVersion.TryGetValue(latest, out var set)
            ? set
            : new(StringComparer.OrdinalIgnoreCase);
    }
}
