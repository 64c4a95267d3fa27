/*
 * Wraps only a scene name for an RPC call, writing it as string slot 0 and reading it back from
 * that slot.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class ListScriptLibrary_Args : IRpcSerializable<ListScriptLibrary_Args>
{
    public string SceneName { get; set; }

    public ListScriptLibrary_Args() { }

    public static IRpcSerializer<ListScriptLibrary_Args> Serializer { get; } = new ListScriptLibrary_Args__Serializer();

    private sealed class ListScriptLibrary_Args__Serializer : IRpcSerializer<ListScriptLibrary_Args>
    {
        public RpcBuffer Serialize(ListScriptLibrary_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Only one slot, index 0, is written, so Finish is given 1.
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, ListScriptLibrary_Args value)
        {
            writer.WriteString(0, value.SceneName);
        }

        public ListScriptLibrary_Args Deserialize(FlatBufferReader reader)
        {
            var value = new ListScriptLibrary_Args();
            // Reading slot 0 rebuilds the whole record, since SceneName is its only property.
            value.SceneName = reader.ReadString(0);
            return value;
        }
    }
}
