/*
 * Carries a request to switch a game's active flag, with its workspace, idempotency key, expected
 * revision and lease epoch. The six properties map to slots 0 through 5 of a flat buffer table.
 * Serialize and Deserialize go through the same slot numbers, so both sides must change together.
 */
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>Activate or deactivate a game.</summary>
public class HostedGameActivateDto : IRpcSerializable<HostedGameActivateDto>
{
    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    /// <summary>
    /// Starts at -1 rather than 0, so an instance whose caller never sets it sends -1 in slot 2.
    /// </summary>
    public long ExpectedRevision { get; set; } = -1L;
    public long GameId { get; set; }
    public bool IsActive { get; set; }
    public long LeaseEpoch { get; set; }

    private sealed class HostedGameActivateDto__Serializer : IRpcSerializer<HostedGameActivateDto>
    {
        public RpcBuffer Serialize(HostedGameActivateDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(6);
        }

        public void WriteFields(FlatBufferWriter writer, HostedGameActivateDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            writer.WriteLong(2, value.ExpectedRevision);
            writer.WriteLong(3, value.GameId);
            // IsActive alone carries the on or off choice; turning a game on and turning it off
            // use the same message.
            writer.WriteBool(4, value.IsActive);
            writer.WriteLong(5, value.LeaseEpoch);
        }

        public HostedGameActivateDto Deserialize(FlatBufferReader reader) => new HostedGameActivateDto
        {
            WorkspaceId = reader.ReadString(0),
            IdempotencyKey = reader.ReadString(1),
            ExpectedRevision = reader.ReadLong(2),
            GameId = reader.ReadLong(3),
            IsActive = reader.ReadBool(4),
            LeaseEpoch = reader.ReadLong(5),
        };
    }

    public static IRpcSerializer<HostedGameActivateDto> Serializer { get; } = new HostedGameActivateDto__Serializer();
}
