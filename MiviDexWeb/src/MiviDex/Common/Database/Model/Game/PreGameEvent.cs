using System.ComponentModel.DataAnnotations;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Common.Database.Model.Game;

/// <summary>
/// One row of the PreGameEvents table: a pick, lock-in or ban made in the champion select of a
/// game. TeamId is the database team, or 100 (blue) / 200 (red) when the side had no team.
/// EventType uses the same values as the hosted draft events it is synced with.
/// </summary>
public class PreGameEvent
{
    [Key]
    public ulong PreGameEventId { get; set; }

    public uint GameId { get; set; }

    public uint TeamId { get; set; }

    public Guid ActorPUUID { get; set; }

    public Guid? TargetActorId { get; set; }

    public HostedPickBanAction EventType { get; set; }

    public int HeroId { get; set; }

    public string? HeroIdentifier { get; set; }

    public DateTime EventTime { get; set; }
}
