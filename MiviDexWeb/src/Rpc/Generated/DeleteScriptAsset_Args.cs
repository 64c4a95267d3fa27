/*
 * Carries a scene name and a script id across RPC as two string slots. Serialize hands off to
 * WriteFields, and Deserialize reads the same indices back.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class DeleteScriptAsset_Args : IRpcSerializable<DeleteScriptAsset_Args>
{
    public string SceneName { get; set; }
    public string ScriptId { get; set; }

    public DeleteScriptAsset_Args() { }

    public static IRpcSerializer<DeleteScriptAsset_Args> Serializer { get; } = new DeleteScriptAsset_Args__Serializer();

    private sealed class DeleteScriptAsset_Args__Serializer : IRpcSerializer<DeleteScriptAsset_Args>
    {
        public RpcBuffer Serialize(DeleteScriptAsset_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 2 counts slots 0 and 1 and must stay in step with WriteFields.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, DeleteScriptAsset_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteString(1, value.ScriptId);
        }

        public DeleteScriptAsset_Args Deserialize(FlatBufferReader reader)
        {
            var value = new DeleteScriptAsset_Args();
            value.SceneName = reader.ReadString(0);
            // Unlike the vector fields in these records, strings get no fallback, so the property
            // holds exactly what ReadString returns for slot 1.
            value.ScriptId = reader.ReadString(1);
            return value;
        }
    }
}
