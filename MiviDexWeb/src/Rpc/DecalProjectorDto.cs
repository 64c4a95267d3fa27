/*
 * Carries a decal projector's optional texture asset name and an angle threshold as a two-slot RPC
 * table. The texture slot is written only when set, while the angle is always written.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class DecalProjectorDto : IRpcSerializable<DecalProjectorDto>
{
    public string? TextureAsset { get; set; }
    public float AngleThreshold { get; set; }

    private sealed class DecalProjectorDto__Serializer : IRpcSerializer<DecalProjectorDto>
    {
        public RpcBuffer Serialize(DecalProjectorDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, DecalProjectorDto value)
        {
            // When TextureAsset is null, slot 0 is left out rather than written as an empty
            // string.
            if (value.TextureAsset is not null)
                writer.WriteString(0, value.TextureAsset);
            writer.WriteFloat(1, value.AngleThreshold);
        }

        public DecalProjectorDto Deserialize(FlatBufferReader reader)
        {
            var value = new DecalProjectorDto();
            // The slot is read back unconditionally, and the result goes into a nullable property.
            value.TextureAsset = reader.ReadString(0);
            value.AngleThreshold = reader.ReadFloat(1);
            return value;
        }
    }

    public static IRpcSerializer<DecalProjectorDto> Serializer { get; } = new DecalProjectorDto__Serializer();
}
