using System.ComponentModel.DataAnnotations;

namespace MiviDex.Common.Database.Model.PostGame;

/// <summary>
/// One row of the PlayerDeaths table: a kill in a game, with the serialized position and
/// assisting players.
/// </summary>
public class PlayerDeath
{
    [Key]
    public ulong PlayerDeathId { get; set; }

    public uint GameId { get; set; }

    public float GameTime { get; set; }

    public Guid KillerId { get; set; }

    public Guid VictimId { get; set; }

    public byte[] PositionBlob { get; set; } = [];

    public byte[] AssisterBlob { get; set; } = [];
}
