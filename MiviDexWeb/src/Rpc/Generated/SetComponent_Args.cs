/*
 * Carries a scene name, an entity id and one component's data as text. They are written into slots
 * 0 to 2 and read back by the same indices to rebuild the record.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class SetComponent_Args : IRpcSerializable<SetComponent_Args>
{
    public string SceneName { get; set; }
    public uint EntityId { get; set; }
    public string ComponentDataB64 { get; set; }

    public SetComponent_Args() { }

    public static IRpcSerializer<SetComponent_Args> Serializer { get; } = new SetComponent_Args__Serializer();

    private sealed class SetComponent_Args__Serializer : IRpcSerializer<SetComponent_Args>
    {
        public RpcBuffer Serialize(SetComponent_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 3 covers the three slots: a string, a uint and a string.
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, SetComponent_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteUInt(1, value.EntityId);
            // The component data travels as a plain string slot, and the serializer neither
            // decodes nor inspects it.
            writer.WriteString(2, value.ComponentDataB64);
        }

        public SetComponent_Args Deserialize(FlatBufferReader reader)
        {
            var value = new SetComponent_Args();
            value.SceneName = reader.ReadString(0);
            value.EntityId = reader.ReadUInt(1);
            value.ComponentDataB64 = reader.ReadString(2);
            return value;
        }
    }
}
