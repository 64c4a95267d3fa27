using System.ComponentModel.DataAnnotations;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Common.Database.Model.PostGame;

/// <summary>
/// One row of the PicksInGames table: a champion a player picked (or banned) in a finished game,
/// with its lane, the result and the player's score. EventType uses the values of the hosted
/// data it is synced with.
/// </summary>
public class PickInGame
{
    [Key]
    public ulong PickInGameId { get; set; }

    public uint GameId { get; set; }

    public Guid PUUID { get; set; }

    public HostedPickBanAction EventType { get; set; }

    public string? HeroIdentifier { get; set; }

    public int HeroId { get; set; }

    public bool GameWon { get; set; }

    public int LaneIndex { get; set; }

    public uint Kills { get; set; }

    public uint Deaths { get; set; }

    public uint Assists { get; set; }
}
