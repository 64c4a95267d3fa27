/*
 * Wraps the scene name for a save call as a single string slot and restores it from that slot.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class SaveScene_Args : IRpcSerializable<SaveScene_Args>
{
    public string SceneName { get; set; }

    public SaveScene_Args() { }

    public static IRpcSerializer<SaveScene_Args> Serializer { get; } = new SaveScene_Args__Serializer();

    private sealed class SaveScene_Args__Serializer : IRpcSerializer<SaveScene_Args>
    {
        public RpcBuffer Serialize(SaveScene_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Finish gets 1 because only slot 0 is written.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, SaveScene_Args value)
        {
            writer.WriteString(0, value.SceneName);
        }

        public SaveScene_Args Deserialize(FlatBufferReader reader)
        {
            var value = new SaveScene_Args();
            // SceneName is the whole record, so nothing else is read.
            value.SceneName = reader.ReadString(0);
            return value;
        }
    }
}
