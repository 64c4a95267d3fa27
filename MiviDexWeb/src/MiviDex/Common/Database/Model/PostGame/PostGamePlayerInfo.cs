using System.ComponentModel.DataAnnotations;

namespace MiviDex.Common.Database.Model.PostGame;

/// <summary>
/// One row of the PostGamePlayerInfos table: one player's statistics in one record
/// (DataType) of a game. RuneBlob and HistoricBlob hold the serialized runes and time series.
/// </summary>
public class PostGamePlayerInfo
{
    [Key]
    public ulong PostGamePlayerInfoId { get; set; }

    public uint GameId { get; set; }

    /// <summary>
    /// One row per player, game and record type; season statistics read only PostGame rows.
    /// </summary>
    public PostGameDataType DataType { get; set; }

    /// <summary>
    /// Matched to TeamMember by PUUID, not by member id.
    /// </summary>
    public Guid PUUID { get; set; }

    public string? ChampionIdentifier { get; set; }

    /// <summary>
    /// Its numeric value is compared with TeamInGame.Position to find the player's team in the
    /// game.
    /// </summary>
    public NordeTecIPC.LeagueBroadcast.Snapshot.Team TeamSide { get; set; }

    public int LaneIndex { get; set; }

    public int Kills { get; set; }

    public int Deaths { get; set; }

    public int Assists { get; set; }

    public float CreepScore { get; set; }

    public float VisionScore { get; set; }

    public float Gold { get; set; }

    public float DamageDealt { get; set; }

    public float PhysicalDamageDealt { get; set; }

    public float MagicDamageDealt { get; set; }

    public float TrueDamageDealt { get; set; }

    public float DamageTaken { get; set; }

    public float PhysicalDamageTaken { get; set; }

    public float MagicDamageTaken { get; set; }

    public float TrueDamageTaken { get; set; }

    public int WardsPlaced { get; set; }

    public int WardsKilled { get; set; }

    public int ControlWardsPlaced { get; set; }

    public float DeepWardsPlaced { get; set; }

    public int TurretPlatesTaken { get; set; }

    public int TowersTaken { get; set; }

    public long? SummonerSpell1Id { get; set; }

    public long? SummonerSpell2Id { get; set; }

    /// <summary>
    /// Serialized data; null when nothing was recorded.
    /// </summary>
    public byte[]? RuneBlob { get; set; }

    public byte[]? HistoricBlob { get; set; }
}
