using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Binary serializer of <see cref="HostedChangeDto"/>; the slots follow the TypeScript client's
/// buildHostedChangeDto_Args, so both sides read the same layout.
/// </summary>
public partial class HostedChangeDto : IRpcSerializable<HostedChangeDto>
{
    public static IRpcSerializer<HostedChangeDto> Serializer { get; } = new HostedChangeDto__Serializer();

    private sealed class HostedChangeDto__Serializer : IRpcSerializer<HostedChangeDto>
    {
        public RpcBuffer Serialize(HostedChangeDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Eight slots are filled, 0 to 7. This count has to track WriteFields.
            return writer.Finish(8);
        }

        public void WriteFields(FlatBufferWriter writer, HostedChangeDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteLong(1, value.Seq);
            writer.WriteString(2, value.EntityType);
            writer.WriteLong(3, value.EntityId);
            writer.WriteString(4, value.Operation);
            writer.WriteLong(5, value.Revision);
            writer.WriteString(6, value.ActorUserId);
            // PayloadJson travels as an opaque string. This serializer neither parses nor
            // validates it.
            writer.WriteString(7, value.PayloadJson);
        }

        /// <summary>
        /// Each slot must be read with the same type it was written with. Seq, EntityId and
        /// Revision are longs, and the rest are strings.
        /// </summary>
        public HostedChangeDto Deserialize(FlatBufferReader reader) => new()
        {
                WorkspaceId = reader.ReadString(0),
                Seq = reader.ReadLong(1),
                EntityType = reader.ReadString(2),
                EntityId = reader.ReadLong(3),
                Operation = reader.ReadString(4),
                Revision = reader.ReadLong(5),
                ActorUserId = reader.ReadString(6),
                PayloadJson = reader.ReadString(7),
        };
    }
}
