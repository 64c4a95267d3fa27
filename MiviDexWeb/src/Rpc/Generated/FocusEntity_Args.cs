/*
 * Moves a scene name and a single entity id between an RPC call and its buffer. Slot 0 holds the
 * string and slot 1 an unsigned integer.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class FocusEntity_Args : IRpcSerializable<FocusEntity_Args>
{
    public string SceneName { get; set; }
    public uint EntityId { get; set; }

    public FocusEntity_Args() { }

    public static IRpcSerializer<FocusEntity_Args> Serializer { get; } = new FocusEntity_Args__Serializer();

    private sealed class FocusEntity_Args__Serializer : IRpcSerializer<FocusEntity_Args>
    {
        public RpcBuffer Serialize(FocusEntity_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 2 counts the slots written, 0 and 1.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, FocusEntity_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteUInt(1, value.EntityId);
        }

        public FocusEntity_Args Deserialize(FlatBufferReader reader)
        {
            var value = new FocusEntity_Args();
            value.SceneName = reader.ReadString(0);
            // The id is read from slot 1, the index WriteUInt used. Changing an index on only one
            // side would mix up the fields.
            value.EntityId = reader.ReadUInt(1);
            return value;
        }
    }
}
