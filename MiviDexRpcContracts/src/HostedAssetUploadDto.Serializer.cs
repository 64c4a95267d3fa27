using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Binary serializer of <see cref="HostedAssetUploadDto"/>; the slots follow the TypeScript client's
/// buildHostedAssetUploadDto_Args, so both sides read the same layout.
/// </summary>
public partial class HostedAssetUploadDto : IRpcSerializable<HostedAssetUploadDto>
{
    public static IRpcSerializer<HostedAssetUploadDto> Serializer { get; } = new HostedAssetUploadDto__Serializer();

    private sealed class HostedAssetUploadDto__Serializer : IRpcSerializer<HostedAssetUploadDto>
    {
        public RpcBuffer Serialize(HostedAssetUploadDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Six slots are filled, 0 to 5. This count has to follow WriteFields whenever a field
            // is added.
            return writer.Finish(6);
        }

        public void WriteFields(FlatBufferWriter writer, HostedAssetUploadDto value)
        {
            // Slot numbers are the wire contract with the TypeScript client. Renumbering a slot
            // breaks decoding on the other side, so a new field takes the next free slot.
            writer.WriteBool(0, value.Success);
            writer.WriteLong(1, value.AssetId);
            writer.WriteString(2, value.UploadUrl);
            writer.WriteBool(3, value.AlreadyExists);
            writer.WriteString(4, value.ConflictCode);
            writer.WriteString(5, value.Message);
        }

        /// <summary>
        /// Unlike the Room and Workspace DTOs, the strings here get no empty-string fallback. They
        /// take whatever ReadString returns.
        /// </summary>
        public HostedAssetUploadDto Deserialize(FlatBufferReader reader) => new()
        {
                Success = reader.ReadBool(0),
                AssetId = reader.ReadLong(1),
                UploadUrl = reader.ReadString(2),
                AlreadyExists = reader.ReadBool(3),
                ConflictCode = reader.ReadString(4),
                Message = reader.ReadString(5),
        };
    }
}
