/*
 * Packs a scene name, a script name and script content into an RPC buffer and restores them. The
 * nested serializer writes and reads three string slots, numbered 0 to 2, in matching order.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class CreateScriptAsset_Args : IRpcSerializable<CreateScriptAsset_Args>
{
    public string SceneName { get; set; }
    public string Name { get; set; }
    public string Content { get; set; }

    public CreateScriptAsset_Args() { }

    /// <summary>
    /// Built once along with the type and reused for every call. No state is kept between calls.
    /// </summary>
    public static IRpcSerializer<CreateScriptAsset_Args> Serializer { get; } = new CreateScriptAsset_Args__Serializer();

    private sealed class CreateScriptAsset_Args__Serializer : IRpcSerializer<CreateScriptAsset_Args>
    {
        public RpcBuffer Serialize(CreateScriptAsset_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 3 equals the number of slots written in WriteFields: 0, 1 and 2.
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, CreateScriptAsset_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteString(1, value.Name);
            writer.WriteString(2, value.Content);
        }

        public CreateScriptAsset_Args Deserialize(FlatBufferReader reader)
        {
            // Starts from the parameterless constructor, then fills each property from the slot it
            // was written to.
            var value = new CreateScriptAsset_Args();
            value.SceneName = reader.ReadString(0);
            value.Name = reader.ReadString(1);
            value.Content = reader.ReadString(2);
            return value;
        }
    }
}
