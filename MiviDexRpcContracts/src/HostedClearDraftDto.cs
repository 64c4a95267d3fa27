/*
 * Carries the four fields of a clear-draft request and turns them into an RPC buffer and back.
 * Serialize builds a FlatBufferWriter, lets WriteFields put each property in a numbered slot, then
 * finishes the table. Deserialize reads the same slot numbers back into a new instance. The shared
 * Serializer instance has no fields of its own.
 */
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

public class HostedClearDraftDto : IRpcSerializable<HostedClearDraftDto>
{
    public string WorkspaceId { get; set; } = "";
    public string IdempotencyKey { get; set; } = "";
    public long GameId { get; set; }
    public long LeaseEpoch { get; set; }

    private sealed class HostedClearDraftDto__Serializer : IRpcSerializer<HostedClearDraftDto>
    {
        public RpcBuffer Serialize(HostedClearDraftDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(4);
        }

        public void WriteFields(FlatBufferWriter writer, HostedClearDraftDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            writer.WriteLong(2, value.GameId);
            writer.WriteLong(3, value.LeaseEpoch);
        }

        /// <summary>
        /// Each ReadX index must match the slot WriteFields used for that property; changing an
        /// index on one side only would put values into the wrong properties.
        /// </summary>
        public HostedClearDraftDto Deserialize(FlatBufferReader reader) => new HostedClearDraftDto
        {
            WorkspaceId = reader.ReadString(0),
            IdempotencyKey = reader.ReadString(1),
            GameId = reader.ReadLong(2),
            LeaseEpoch = reader.ReadLong(3),
        };
    }

    public static IRpcSerializer<HostedClearDraftDto> Serializer { get; } = new HostedClearDraftDto__Serializer();
}
