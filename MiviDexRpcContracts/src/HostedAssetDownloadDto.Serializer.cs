using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Binary serializer of <see cref="HostedAssetDownloadDto"/>; the slots follow the TypeScript client's
/// buildHostedAssetDownloadDto_Args, so both sides read the same layout.
/// </summary>
public partial class HostedAssetDownloadDto : IRpcSerializable<HostedAssetDownloadDto>
{
    public static IRpcSerializer<HostedAssetDownloadDto> Serializer { get; } = new HostedAssetDownloadDto__Serializer();

    private sealed class HostedAssetDownloadDto__Serializer : IRpcSerializer<HostedAssetDownloadDto>
    {
        public RpcBuffer Serialize(HostedAssetDownloadDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Six slots, 0 through 5, are written. Keep this count equal to the slots in
            // WriteFields.
            return writer.Finish(6);
        }

        public void WriteFields(FlatBufferWriter writer, HostedAssetDownloadDto value)
        {
            // In this type AssetId takes slot 0, while the other asset DTOs put WorkspaceId first.
            // Indexes must not be copied between types.
            writer.WriteLong(0, value.AssetId);
            writer.WriteString(1, value.DownloadUrl);
            writer.WriteString(2, value.MimeType);
            writer.WriteString(3, value.ContentHash);
            writer.WriteLong(4, value.SizeBytes);
            // TtlSeconds is a 32-bit int, unlike the long size and id fields. Both sides must use
            // the same width.
            writer.WriteInt(5, value.TtlSeconds);
        }

        public HostedAssetDownloadDto Deserialize(FlatBufferReader reader) => new()
        {
                AssetId = reader.ReadLong(0),
                DownloadUrl = reader.ReadString(1),
                MimeType = reader.ReadString(2),
                ContentHash = reader.ReadString(3),
                SizeBytes = reader.ReadLong(4),
                TtlSeconds = reader.ReadInt(5),
        };
    }
}
