/*
 * Packs a scene name, an entity id and one byte-sized kind code into three RPC slots of different
 * widths. The record is rebuilt from those slots in the same order.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class RemoveComponent_Args : IRpcSerializable<RemoveComponent_Args>
{
    public string SceneName { get; set; }
    public uint EntityId { get; set; }
    public byte Kind { get; set; }

    public RemoveComponent_Args() { }

    public static IRpcSerializer<RemoveComponent_Args> Serializer { get; } = new RemoveComponent_Args__Serializer();

    private sealed class RemoveComponent_Args__Serializer : IRpcSerializer<RemoveComponent_Args>
    {
        public RpcBuffer Serialize(RemoveComponent_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 3 covers slots 0 to 2, holding a string, a uint and a byte.
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, RemoveComponent_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteUInt(1, value.EntityId);
            // Kind is a single byte, so the codes it can carry run from 0 through 255.
            writer.WriteByte(2, value.Kind);
        }

        public RemoveComponent_Args Deserialize(FlatBufferReader reader)
        {
            var value = new RemoveComponent_Args();
            value.SceneName = reader.ReadString(0);
            value.EntityId = reader.ReadUInt(1);
            // Read with ReadByte to match the WriteByte above. Using a different width on one side
            // would misread the slot.
            value.Kind = reader.ReadByte(2);
            return value;
        }
    }
}
