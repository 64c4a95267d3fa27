using MiviDex.Common.Database.Model.PostGame;
using MiviDex.GameLib.PostGame.Stats;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.GameLib.PostGame.Damage;

/// <summary>One player's damage dealt to champions and taken, split by damage type.</summary>
public class PostGameDamageEntry
{
    public byte PlayerIndex { get; set; }
    public string? ChampionIdentifier { get; set; }
    public Team TeamSide { get; set; }
    public float DamageDealt { get; set; }
    public float PhysicalDamageDealt { get; set; }
    public float MagicDamageDealt { get; set; }
    public float TrueDamageDealt { get; set; }
    public float DamageTaken { get; set; }
    public float PhysicalDamageTaken { get; set; }
    public float MagicDamageTaken { get; set; }
    public float TrueDamageTaken { get; set; }

    /// <summary>
    /// PlayerIndex comes from the same ToPlayerIndex call as PostGamePlayerStats, so both line up
    /// per player. DamageDealt is copied rather than summed from the three parts, so it matches
    /// them only when the source does.
    /// </summary>
    public static PostGameDamageEntry From(PostGamePlayerInfo p) => new()
    {
        PlayerIndex = PostGamePlayerStatsExtensions.ToPlayerIndex(p.TeamSide, p.LaneIndex),
        ChampionIdentifier = p.ChampionIdentifier,
        TeamSide = p.TeamSide,
        DamageDealt = p.DamageDealt,
        PhysicalDamageDealt = p.PhysicalDamageDealt,
        MagicDamageDealt = p.MagicDamageDealt,
        TrueDamageDealt = p.TrueDamageDealt,
        DamageTaken = p.DamageTaken,
        PhysicalDamageTaken = p.PhysicalDamageTaken,
        MagicDamageTaken = p.MagicDamageTaken,
        TrueDamageTaken = p.TrueDamageTaken,
    };
}
