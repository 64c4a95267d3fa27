/*
 * Carries one transition between two named animation states: a condition byte, a trigger string, a
 * time threshold, a blend duration and a priority. Its nested serializer maps these to slots 0–6
 * in the same order for writing and reading. MeshRendererDto sends lists of these next to its
 * AnimationStateDto list, inside the same mesh renderer table.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class AnimationTransitionDto : IRpcSerializable<AnimationTransitionDto>
{
    public string FromState { get; set; } = "";
    public string ToState { get; set; } = "";
    /// <summary>
    /// Sent as a raw byte in slot 2; nothing in this class maps it to named values or checks its
    /// range.
    /// </summary>
    public byte Condition { get; set; }
    public string Trigger { get; set; } = "";
    public float AfterTime { get; set; }
    /// <summary>
    /// The 0.15 default only applies to instances built in code, because Deserialize overwrites it
    /// with whatever ReadFloat(5) returns.
    /// </summary>
    public float BlendDuration { get; set; } = 0.15f;
    public int Priority { get; set; }

    private sealed class AnimationTransitionDto__Serializer : IRpcSerializer<AnimationTransitionDto>
    {
        public RpcBuffer Serialize(AnimationTransitionDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 7 equals the count of slots 0–6 written below, so keep it in step with WriteFields.
            return writer.Finish(7);
        }

        public void WriteFields(FlatBufferWriter writer, AnimationTransitionDto value)
        {
            writer.WriteString(0, value.FromState);
            writer.WriteString(1, value.ToState);
            writer.WriteByte(2, value.Condition);
            writer.WriteString(3, value.Trigger);
            writer.WriteFloat(4, value.AfterTime);
            writer.WriteFloat(5, value.BlendDuration);
            writer.WriteInt(6, value.Priority);
        }

        public AnimationTransitionDto Deserialize(FlatBufferReader reader)
        {
            var value = new AnimationTransitionDto();
            value.FromState = reader.ReadString(0);
            value.ToState = reader.ReadString(1);
            value.Condition = reader.ReadByte(2);
            value.Trigger = reader.ReadString(3);
            value.AfterTime = reader.ReadFloat(4);
            value.BlendDuration = reader.ReadFloat(5);
            value.Priority = reader.ReadInt(6);
            return value;
        }
    }

    public static IRpcSerializer<AnimationTransitionDto> Serializer { get; } = new AnimationTransitionDto__Serializer();
}
