/*
 * Carries a scene name and a script id through RPC as two string slots. Serialize writes them via
 * WriteFields, and Deserialize reads them back by the same indices.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class GetScriptAsset_Args : IRpcSerializable<GetScriptAsset_Args>
{
    public string SceneName { get; set; }
    public string ScriptId { get; set; }

    public GetScriptAsset_Args() { }

    public static IRpcSerializer<GetScriptAsset_Args> Serializer { get; } = new GetScriptAsset_Args__Serializer();

    private sealed class GetScriptAsset_Args__Serializer : IRpcSerializer<GetScriptAsset_Args>
    {
        public RpcBuffer Serialize(GetScriptAsset_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Finish receives 2, the count of slots written above. Raise it along with any new
            // slot.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, GetScriptAsset_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteString(1, value.ScriptId);
        }

        public GetScriptAsset_Args Deserialize(FlatBufferReader reader)
        {
            var value = new GetScriptAsset_Args();
            value.SceneName = reader.ReadString(0);
            // ScriptId gets no default value, so it stays exactly as ReadString gives it.
            value.ScriptId = reader.ReadString(1);
            return value;
        }
    }
}
