using System.Collections.Concurrent;

namespace MiviDex.Common.Data;

/// <summary>
/// The summoner spells of every cached game version ("major.minor"), as the asset cache sets them.
/// </summary>
public static class SummonerSpellDataCache
{
    private static readonly ConcurrentDictionary<string, List<SummonerSpellData>> _byVersion = new();

    public static void SetVersion(string majorMinorVersion, IEnumerable<SummonerSpellData> spells) =>
        _byVersion[majorMinorVersion] = spells.ToList();

    public static void RemoveVersion(string majorMinorVersion) => _byVersion.TryRemove(majorMinorVersion, out _);

    /// <summary>
    /// The spell of that version whose icon has the file name of the icon path (extension and case
    /// ignored); null when the version or the icon is unknown.
    /// </summary>
    public static SummonerSpellData? GetSpellByIcon(string majorMinorVersion, string iconPath)
    {
        if (!_byVersion.TryGetValue(majorMinorVersion, out var spells))
            return null;
        var iconName = Path.GetFileNameWithoutExtension(iconPath.Replace('\\', '/').Split('/').Last());
        return spells.FirstOrDefault(spell =>
            string.Equals(Path.GetFileNameWithoutExtension(spell.IconName), iconName, StringComparison.OrdinalIgnoreCase));
    }
}
