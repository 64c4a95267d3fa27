using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Binary serializer of <see cref="HostedAssetUploadRequestDto"/>; the slots follow the TypeScript client's
/// buildHostedAssetUploadRequestDto_Args, so both sides read the same layout.
/// </summary>
public partial class HostedAssetUploadRequestDto : IRpcSerializable<HostedAssetUploadRequestDto>
{
    public static IRpcSerializer<HostedAssetUploadRequestDto> Serializer { get; } = new HostedAssetUploadRequestDto__Serializer();

    private sealed class HostedAssetUploadRequestDto__Serializer : IRpcSerializer<HostedAssetUploadRequestDto>
    {
        public RpcBuffer Serialize(HostedAssetUploadRequestDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Five slots are filled, 0 to 4. This count and WriteFields change together.
            return writer.Finish(5);
        }

        public void WriteFields(FlatBufferWriter writer, HostedAssetUploadRequestDto value)
        {
            // These slot indices must match the client's buildHostedAssetUploadRequestDto_Args.
            // Reordering them here alone makes each side read the other's fields.
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.IdempotencyKey);
            writer.WriteString(2, value.ContentHash);
            writer.WriteString(3, value.MimeType);
            // SizeBytes is written as a 64-bit long.
            writer.WriteLong(4, value.SizeBytes);
        }

        /// <summary>
        /// No string here falls back to empty, so an absent slot yields whatever ReadString
        /// returns.
        /// </summary>
        public HostedAssetUploadRequestDto Deserialize(FlatBufferReader reader) => new()
        {
                WorkspaceId = reader.ReadString(0),
                IdempotencyKey = reader.ReadString(1),
                ContentHash = reader.ReadString(2),
                MimeType = reader.ReadString(3),
                SizeBytes = reader.ReadLong(4),
        };
    }
}
