using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Binary serializer of <see cref="HostedAssetDownloadArgsDto"/>; the slots follow the TypeScript client's
/// buildHostedAssetDownloadArgsDto_Args, so both sides read the same layout.
/// </summary>
public partial class HostedAssetDownloadArgsDto : IRpcSerializable<HostedAssetDownloadArgsDto>
{
    public static IRpcSerializer<HostedAssetDownloadArgsDto> Serializer { get; } = new HostedAssetDownloadArgsDto__Serializer();

    private sealed class HostedAssetDownloadArgsDto__Serializer : IRpcSerializer<HostedAssetDownloadArgsDto>
    {
        public RpcBuffer Serialize(HostedAssetDownloadArgsDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Two slots are written: 0 and 1.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, HostedAssetDownloadArgsDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            // AssetId sits in slot 1 here. Slot indexes belong to each type and are not shared
            // with the other asset DTOs.
            writer.WriteLong(1, value.AssetId);
        }

        public HostedAssetDownloadArgsDto Deserialize(FlatBufferReader reader) => new()
        {
                WorkspaceId = reader.ReadString(0),
                AssetId = reader.ReadLong(1),
        };
    }
}
