// Stand-in for the maker's NordeTecIPC library (not served): one hero (a player's champion) in a game
// snapshot.
namespace NordeTecIPC.LeagueBroadcast.Snapshot;

public sealed class AIHeroClient
{
    /// <summary>Position of the hero in the game's hero list.</summary>
    public int HeroIndex { get; set; }
    public HeroInfo Info { get; set; } = new();
    public HeroCommon Common { get; set; } = new();

    /// <summary>The hero's spell slots (abilities, summoner spells), each with its slot index.</summary>
    public IList<SpellData>? Spells { get; set; }
    public IList<PerkData>? Perks { get; set; }
    public IList<BuffData>? Buffs { get; set; }

    /// <summary>The hero's resource bar (mana, energy, ...) and the resource's name.</summary>
    public float Resource { get; set; }
    public float MaxResource { get; set; }
    public string? ResourceType { get; set; }

    /// <summary>Total experience gathered this game.</summary>
    public float Experience { get; set; }

    /// <summary>Seconds until a dead hero respawns; 0 while alive.</summary>
    public float RespawnTime { get; set; }
}
