// Stand-in for the maker's NordeTecIPC library (not served): one spell slot of a hero in a game
// snapshot (slot 0-3 the abilities Q W E R, 4-5 the summoner spells D F).
namespace NordeTecIPC.LeagueBroadcast.Snapshot;

public sealed class SpellData
{
    public ushort Index { get; set; }
    public string? Name { get; set; }

    /// <summary>The icon's path in the game files (a .dds texture).</summary>
    public string? Icon { get; set; }

    /// <summary>Rank of the spell; 0 while not learned.</summary>
    public uint Level { get; set; }

    /// <summary>Game time at which the spell is ready again; 0 when ready.</summary>
    public float ReadyAt { get; set; }

    /// <summary>Charges held, and the game time the next charge comes.</summary>
    public uint AmmoCount { get; set; }
    public float AmmoReadyAt { get; set; }

    /// <summary>The full cooldown at each rank, in seconds.</summary>
    public IList<float>? Cooldowns { get; set; }
}
