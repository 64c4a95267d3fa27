/*
 * Carries a request to record which team won a game, along with workspace, idempotency key,
 * expected revision and lease epoch. The six properties map to slots 0 through 5, written by
 * WriteFields and read back in the same order by Deserialize. The shared Serializer instance is
 * the entry point for both directions.
 */
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>Set game winner.</summary>
public class HostedGameWinnerDto : IRpcSerializable<HostedGameWinnerDto>
{
    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    /// <summary>
    /// Defaults to -1 instead of 0 when not set.
    /// </summary>
    public long ExpectedRevision { get; set; } = -1L;
    public long GameId { get; set; }
    public long WinnerTeamId { get; set; }
    public long LeaseEpoch { get; set; }

    private sealed class HostedGameWinnerDto__Serializer : IRpcSerializer<HostedGameWinnerDto>
    {
        public RpcBuffer Serialize(HostedGameWinnerDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(6);
        }

        public void WriteFields(FlatBufferWriter writer, HostedGameWinnerDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            writer.WriteLong(2, value.ExpectedRevision);
            writer.WriteLong(3, value.GameId);
            // WinnerTeamId is a plain long; this class does not compare it against the game's
            // teams.
            writer.WriteLong(4, value.WinnerTeamId);
            writer.WriteLong(5, value.LeaseEpoch);
        }

        public HostedGameWinnerDto Deserialize(FlatBufferReader reader) => new HostedGameWinnerDto
        {
            WorkspaceId = reader.ReadString(0),
            IdempotencyKey = reader.ReadString(1),
            ExpectedRevision = reader.ReadLong(2),
            GameId = reader.ReadLong(3),
            WinnerTeamId = reader.ReadLong(4),
            LeaseEpoch = reader.ReadLong(5),
        };
    }

    public static IRpcSerializer<HostedGameWinnerDto> Serializer { get; } = new HostedGameWinnerDto__Serializer();
}
