/*
 * Carries a scene name and a components JSON string for one RPC call. A nested serializer turns
 * the record into a buffer and back, writing and reading the same two numbered slots.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class AddEntities_Args : IRpcSerializable<AddEntities_Args>
{
    public string SceneName { get; set; }
    public string ComponentsJson { get; set; }

    public AddEntities_Args() { }

    /// <summary>
    /// Built once along with the type and shared by every caller. The serializer holds no fields of
    /// its own.
    /// </summary>
    public static IRpcSerializer<AddEntities_Args> Serializer { get; } = new AddEntities_Args__Serializer();

    private sealed class AddEntities_Args__Serializer : IRpcSerializer<AddEntities_Args>
    {
        public RpcBuffer Serialize(AddEntities_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 2 is the number of slots that WriteFields fills, 0 and 1. Raise it whenever a
            // slot is added.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, AddEntities_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteString(1, value.ComponentsJson);
        }

        public AddEntities_Args Deserialize(FlatBufferReader reader)
        {
            var value = new AddEntities_Args();
            // Each value is read from the same index WriteFields used. The index, not the order of
            // the properties, ties each value to its field.
            value.SceneName = reader.ReadString(0);
            value.ComponentsJson = reader.ReadString(1);
            return value;
        }
    }
}
