using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Binary serializer of <see cref="HostedAssetDto"/>; the slots follow the TypeScript client's
/// buildHostedAssetDto_Args, so both sides read the same layout.
/// </summary>
public partial class HostedAssetDto : IRpcSerializable<HostedAssetDto>
{
    public static IRpcSerializer<HostedAssetDto> Serializer { get; } = new HostedAssetDto__Serializer();

    private sealed class HostedAssetDto__Serializer : IRpcSerializer<HostedAssetDto>
    {
        public RpcBuffer Serialize(HostedAssetDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Seven slots, 0 through 6, are written. Raise the count when a field is added.
            return writer.Finish(7);
        }

        public void WriteFields(FlatBufferWriter writer, HostedAssetDto value)
        {
            // The order matters only through the slot indexes. Deserialize reads WorkspaceId from
            // 0 and AssetId from 1, so both sides must keep these numbers.
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteLong(1, value.AssetId);
            writer.WriteString(2, value.ContentHash);
            writer.WriteString(3, value.MimeType);
            writer.WriteLong(4, value.SizeBytes);
            writer.WriteLong(5, value.Revision);
            // IsDeleted is the last slot, 6. A new field goes at slot 7, and Finish then takes 8.
            writer.WriteBool(6, value.IsDeleted);
        }

        public HostedAssetDto Deserialize(FlatBufferReader reader) => new()
        {
                WorkspaceId = reader.ReadString(0),
                AssetId = reader.ReadLong(1),
                ContentHash = reader.ReadString(2),
                MimeType = reader.ReadString(3),
                SizeBytes = reader.ReadLong(4),
                Revision = reader.ReadLong(5),
                IsDeleted = reader.ReadBool(6),
        };
    }
}
