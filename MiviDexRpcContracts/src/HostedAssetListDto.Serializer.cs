using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Binary serializer of <see cref="HostedAssetListDto"/>; the slots follow the TypeScript client's
/// buildHostedAssetListDto_Args, so both sides read the same layout.
/// </summary>
public partial class HostedAssetListDto : IRpcSerializable<HostedAssetListDto>
{
    public static IRpcSerializer<HostedAssetListDto> Serializer { get; } = new HostedAssetListDto__Serializer();

    private sealed class HostedAssetListDto__Serializer : IRpcSerializer<HostedAssetListDto>
    {
        public RpcBuffer Serialize(HostedAssetListDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The count passed to Finish matches the number of slots WriteFields fills, one here.
            // Adding a field means raising both.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, HostedAssetListDto value)
        {
            // Each asset is written through HostedAssetDto's WriteFields rather than its
            // Serialize, so it is nested inside this buffer instead of finished as a buffer of its
            // own.
            writer.WriteTableVector<HostedAssetDto>(0, value.Assets, (w, v) => HostedAssetDto.Serializer.WriteFields(w, v));
        }

        /// <summary>
        /// A missing assets vector reads back as an empty list.
        /// </summary>
        public HostedAssetListDto Deserialize(FlatBufferReader reader) => new()
        {
                Assets = reader.ReadTableVector<HostedAssetDto>(0, r => HostedAssetDto.Serializer.Deserialize(r)) ?? new List<HostedAssetDto>(),
        };
    }
}
