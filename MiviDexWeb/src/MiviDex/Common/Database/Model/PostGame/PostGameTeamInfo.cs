using System.ComponentModel.DataAnnotations;

namespace MiviDex.Common.Database.Model.PostGame;

/// <summary>
/// One row of the PostGameTeamInfos table: one team's totals in one record (DataType) of a game.
/// </summary>
public class PostGameTeamInfo
{
    [Key]
    public ulong PostGameTeamInfoId { get; set; }

    public uint GameId { get; set; }

    public PostGameDataType DataType { get; set; }

    public uint TeamId { get; set; }

    public NordeTecIPC.LeagueBroadcast.Snapshot.Team TeamSide { get; set; }

    public uint Towers { get; set; }

    public uint TurretPlates { get; set; }

    public uint Grubs { get; set; }

    public uint RiftHeralds { get; set; }

    public float Gold { get; set; }

    public int Kills { get; set; }

    public int Deaths { get; set; }

    public int Assists { get; set; }

    public byte[]? HistoricBlob { get; set; }
}
