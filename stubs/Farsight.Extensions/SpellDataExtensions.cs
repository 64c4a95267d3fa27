// Stand-in for the maker's Farsight.Extensions library (not served): reads a hero's spell slots
// from a game snapshot.
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace Farsight.Extensions;

public static class SpellDataExtensions
{
    /// <summary>Slots 0-3 are the abilities Q W E R, 4-5 the summoner spells D F.</summary>
    private const ushort LastSummonerSlot = 5;

    /// <summary>
    /// The abilities and summoner spells (slots 0 to 5), by slot.
    /// </summary>
    public static IEnumerable<SpellData> GetAbilitySpells(this IEnumerable<SpellData> spells) =>
        spells.Where(spell => spell.Index <= LastSummonerSlot).OrderBy(spell => spell.Index);

    /// <summary>
    /// Every spell slot the hero has, by slot.
    /// </summary>
    public static IEnumerable<SpellData> GetHeroSpells(this IEnumerable<SpellData> spells) =>
        spells.OrderBy(spell => spell.Index);

    /// <summary>
    /// The full cooldown at the spell's current rank (the first rank's while not learned); 0 when
    /// the snapshot gives none.
    /// </summary>
    public static float GetMaxCooldown(this SpellData spell)
    {
        if (spell.Cooldowns is not { Count: > 0 } cooldowns)
            return 0f;
        var rank = (int)Math.Clamp(spell.Level, 1, (uint)cooldowns.Count);
        return cooldowns[rank - 1];
    }
}
