/*
 * Carries the scene name, script id, script name and content for an update. These are four string
 * slots, numbered 0 to 3, written by WriteFields and read back in the same order by Deserialize.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class UpdateScriptAsset_Args : IRpcSerializable<UpdateScriptAsset_Args>
{
    public string SceneName { get; set; }
    public string ScriptId { get; set; }
    public string Name { get; set; }
    public string Content { get; set; }

    public UpdateScriptAsset_Args() { }

    public static IRpcSerializer<UpdateScriptAsset_Args> Serializer { get; } = new UpdateScriptAsset_Args__Serializer();

    private sealed class UpdateScriptAsset_Args__Serializer : IRpcSerializer<UpdateScriptAsset_Args>
    {
        public RpcBuffer Serialize(UpdateScriptAsset_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 4 covers slots 0 through 3.
            return writer.Finish(4);
        }

        public void WriteFields(FlatBufferWriter writer, UpdateScriptAsset_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteString(1, value.ScriptId);
            // All four fields are strings, so only their slot index separates Name from Content.
            // Keep each index the same on both sides.
            writer.WriteString(2, value.Name);
            writer.WriteString(3, value.Content);
        }

        public UpdateScriptAsset_Args Deserialize(FlatBufferReader reader)
        {
            var value = new UpdateScriptAsset_Args();
            value.SceneName = reader.ReadString(0);
            value.ScriptId = reader.ReadString(1);
            value.Name = reader.ReadString(2);
            // Content comes from slot 3, the last one written.
            value.Content = reader.ReadString(3);
            return value;
        }
    }
}
