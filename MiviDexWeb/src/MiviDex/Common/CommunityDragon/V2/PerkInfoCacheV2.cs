using System.Collections.Concurrent;

namespace MiviDex.Common.CommunityDragon.V2;

/// <summary>
/// The runes (perks) by id, as the asset cache sets them.
/// </summary>
public static class PerkInfoCacheV2
{
    private static readonly ConcurrentDictionary<int, PerkInfo> _perks = new();

    public static void Set(IEnumerable<PerkInfo> perks)
    {
        foreach (var perk in perks)
            _perks[perk.Id] = perk;
    }

    public static PerkInfo? GetPerk(int id) => _perks.GetValueOrDefault(id);
}
