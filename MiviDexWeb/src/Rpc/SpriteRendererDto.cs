/*
 * Carries a sprite renderer's state for RPC: an optional texture asset, an RGBA tint stored as
 * four separate bytes, a width and height, and a billboard flag. The serializer writes these to
 * slots 0–7 and reads them back from the same slots. Only the texture is conditional; every other
 * field is written even when it is zero.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class SpriteRendererDto : IRpcSerializable<SpriteRendererDto>
{
    public string? TextureAsset { get; set; }
    /// <summary>
    /// Each tint channel is a byte from 0 to 255 with its own slot: R in 1, G in 2, B in 3, A in 4.
    /// An unset instance has all four at 0, which includes alpha.
    /// </summary>
    public byte TintR { get; set; }
    public byte TintG { get; set; }
    public byte TintB { get; set; }
    public byte TintA { get; set; }
    public float Width { get; set; }
    public float Height { get; set; }
    public bool Billboard { get; set; }

    private sealed class SpriteRendererDto__Serializer : IRpcSerializer<SpriteRendererDto>
    {
        public RpcBuffer Serialize(SpriteRendererDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 8 matches the texture slot plus the seven value slots, 1–7.
            return writer.Finish(8);
        }

        public void WriteFields(FlatBufferWriter writer, SpriteRendererDto value)
        {
            // A null texture leaves slot 0 unwritten. The value fields after it keep their fixed
            // slots whether or not the texture is present.
            if (value.TextureAsset is not null)
                writer.WriteString(0, value.TextureAsset);
            writer.WriteByte(1, value.TintR);
            writer.WriteByte(2, value.TintG);
            writer.WriteByte(3, value.TintB);
            writer.WriteByte(4, value.TintA);
            writer.WriteFloat(5, value.Width);
            writer.WriteFloat(6, value.Height);
            writer.WriteBool(7, value.Billboard);
        }

        public SpriteRendererDto Deserialize(FlatBufferReader reader)
        {
            var value = new SpriteRendererDto();
            value.TextureAsset = reader.ReadString(0);
            value.TintR = reader.ReadByte(1);
            value.TintG = reader.ReadByte(2);
            value.TintB = reader.ReadByte(3);
            value.TintA = reader.ReadByte(4);
            value.Width = reader.ReadFloat(5);
            value.Height = reader.ReadFloat(6);
            value.Billboard = reader.ReadBool(7);
            return value;
        }
    }

    public static IRpcSerializer<SpriteRendererDto> Serializer { get; } = new SpriteRendererDto__Serializer();
}
