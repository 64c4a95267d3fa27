using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Binary serializer of <see cref="HostedAssetConfirmDto"/>; the slots follow the TypeScript client's
/// buildHostedAssetConfirmDto_Args, so both sides read the same layout.
/// </summary>
public partial class HostedAssetConfirmDto : IRpcSerializable<HostedAssetConfirmDto>
{
    public static IRpcSerializer<HostedAssetConfirmDto> Serializer { get; } = new HostedAssetConfirmDto__Serializer();

    private sealed class HostedAssetConfirmDto__Serializer : IRpcSerializer<HostedAssetConfirmDto>
    {
        public RpcBuffer Serialize(HostedAssetConfirmDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Three slots, 0 through 2, are written. The count must follow WriteFields.
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, HostedAssetConfirmDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            // AssetId is a 64-bit long on the wire and must be read back with ReadLong from the
            // same slot.
            writer.WriteLong(2, value.AssetId);
        }

        public HostedAssetConfirmDto Deserialize(FlatBufferReader reader) => new()
        {
                WorkspaceId = reader.ReadString(0),
                IdempotencyKey = reader.ReadString(1),
                AssetId = reader.ReadLong(2),
        };
    }
}
