/*
 * Carries one animation state (name, clip, playback speed, loop flag, a 2D position and a group
 * string) as a flat-buffer table for RPC. The nested serializer gives each property a fixed slot
 * from 0 to 6. WriteFields writes those slots, and Deserialize reads the same indices back. Both
 * lists have to change together, or a value lands in the wrong property. MeshRendererDto writes
 * lists of these states by calling this WriteFields, so it shares this slot layout.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class AnimationStateDto : IRpcSerializable<AnimationStateDto>
{
    public string Name { get; set; } = "";
    public string Clip { get; set; } = "";
    public float Speed { get; set; } = 1.0f;
    public bool Loop { get; set; } = true;
    public float PositionX { get; set; }
    public float PositionY { get; set; }
    public string Group { get; set; } = "";

    private sealed class AnimationStateDto__Serializer : IRpcSerializer<AnimationStateDto>
    {
        public RpcBuffer Serialize(AnimationStateDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 7 matches the slots 0–6 written in WriteFields, so raise it whenever a field is
            // added.
            return writer.Finish(7);
        }

        public void WriteFields(FlatBufferWriter writer, AnimationStateDto value)
        {
            // Strings are written without a null check because their defaults are empty strings
            // rather than null.
            writer.WriteString(0, value.Name);
            writer.WriteString(1, value.Clip);
            writer.WriteFloat(2, value.Speed);
            writer.WriteBool(3, value.Loop);
            writer.WriteFloat(4, value.PositionX);
            writer.WriteFloat(5, value.PositionY);
            writer.WriteString(6, value.Group);
        }

        public AnimationStateDto Deserialize(FlatBufferReader reader)
        {
            var value = new AnimationStateDto();
            value.Name = reader.ReadString(0);
            value.Clip = reader.ReadString(1);
            value.Speed = reader.ReadFloat(2);
            value.Loop = reader.ReadBool(3);
            value.PositionX = reader.ReadFloat(4);
            value.PositionY = reader.ReadFloat(5);
            value.Group = reader.ReadString(6);
            return value;
        }
    }

    public static IRpcSerializer<AnimationStateDto> Serializer { get; } = new AnimationStateDto__Serializer();
}
