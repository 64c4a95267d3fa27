/*
 * Carries a request to set both sides of a game at once: the game, its expected revision, lease
 * epoch, idempotency key and the full list of HostedGameTeamDto entries. The six properties occupy
 * slots 0 through 5, with Teams as a nested vector in slot 4 written by HostedGameTeamDto's
 * serializer.
 */
using System.Collections.Generic;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>Set both game sides.</summary>
public class HostedGameSidesDto : IRpcSerializable<HostedGameSidesDto>
{
    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    /// <summary>
    /// Defaults to -1, not 0, when the caller leaves it unset.
    /// </summary>
    public long ExpectedRevision { get; set; } = -1L;
    public long GameId { get; set; }
    public IList<HostedGameTeamDto> Teams { get; set; } = new List<HostedGameTeamDto>();
    public long LeaseEpoch { get; set; }

    private sealed class HostedGameSidesDto__Serializer : IRpcSerializer<HostedGameSidesDto>
    {
        public RpcBuffer Serialize(HostedGameSidesDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(6);
        }

        public void WriteFields(FlatBufferWriter writer, HostedGameSidesDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            writer.WriteLong(2, value.ExpectedRevision);
            writer.WriteLong(3, value.GameId);
            // The count and order of the teams go on the wire exactly as given in the list; this
            // class applies no check to them.
            writer.WriteTableVector(4, value.Teams, (w, v) => HostedGameTeamDto.Serializer.WriteFields(w, v));
            writer.WriteLong(5, value.LeaseEpoch);
        }

        public HostedGameSidesDto Deserialize(FlatBufferReader reader) => new HostedGameSidesDto
        {
            WorkspaceId = reader.ReadString(0),
            IdempotencyKey = reader.ReadString(1),
            ExpectedRevision = reader.ReadLong(2),
            GameId = reader.ReadLong(3),
            Teams = reader.ReadTableVector(4, r => HostedGameTeamDto.Serializer.Deserialize(r)) ?? new List<HostedGameTeamDto>(),
            LeaseEpoch = reader.ReadLong(5),
        };
    }

    public static IRpcSerializer<HostedGameSidesDto> Serializer { get; } = new HostedGameSidesDto__Serializer();
}
