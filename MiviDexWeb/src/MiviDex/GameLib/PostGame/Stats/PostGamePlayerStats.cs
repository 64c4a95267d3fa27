using MiviDex.Common.Database.Model.PostGame;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.GameLib.PostGame.Stats;

/// <summary>
/// A player's statistics of one game, as stored in the post-game record; PlayerIndex is 0-9, the
/// blue side first in lane order.
/// </summary>
public class PostGamePlayerStats
{
    /// <summary>
    /// Derived in From from TeamSide and LaneIndex; never set separately.
    /// </summary>
    public byte PlayerIndex { get; set; }
    public Guid PUUID { get; set; }
    public string? ChampionIdentifier { get; set; }
    public Team TeamSide { get; set; }
    public int LaneIndex { get; set; }
    public int Kills { get; set; }
    public int Deaths { get; set; }
    public int Assists { get; set; }
    public float CreepScore { get; set; }
    public float VisionScore { get; set; }
    public float Gold { get; set; }
    public float DamageDealt { get; set; }
    public float DamageTaken { get; set; }
    public int WardsPlaced { get; set; }
    public int WardsKilled { get; set; }
    public int ControlWardsPlaced { get; set; }
    public int TurretPlatesTaken { get; set; }
    public int TowersTaken { get; set; }

    /// <summary>
    /// A field-by-field copy where PlayerIndex is the only derived value. A field added to
    /// PostGamePlayerInfo shows here only once it is added both as a property and to this
    /// initializer.
    /// </summary>
    public static PostGamePlayerStats From(PostGamePlayerInfo p) => new()
    {
        PlayerIndex = PostGamePlayerStatsExtensions.ToPlayerIndex(p.TeamSide, p.LaneIndex),
        PUUID = p.PUUID,
        ChampionIdentifier = p.ChampionIdentifier,
        TeamSide = p.TeamSide,
        LaneIndex = p.LaneIndex,
        Kills = p.Kills,
        Deaths = p.Deaths,
        Assists = p.Assists,
        CreepScore = p.CreepScore,
        VisionScore = p.VisionScore,
        Gold = p.Gold,
        DamageDealt = p.DamageDealt,
        DamageTaken = p.DamageTaken,
        WardsPlaced = p.WardsPlaced,
        WardsKilled = p.WardsKilled,
        ControlWardsPlaced = p.ControlWardsPlaced,
        TurretPlatesTaken = p.TurretPlatesTaken,
        TowersTaken = p.TowersTaken,
    };
}
