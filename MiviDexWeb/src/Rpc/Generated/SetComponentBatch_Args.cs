/*
 * Carries a scene name and batch data through RPC as two string slots. The batch travels as text,
 * and this record does not decode or check it.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class SetComponentBatch_Args : IRpcSerializable<SetComponentBatch_Args>
{
    public string SceneName { get; set; }
    public string BatchDataB64 { get; set; }

    public SetComponentBatch_Args() { }

    public static IRpcSerializer<SetComponentBatch_Args> Serializer { get; } = new SetComponentBatch_Args__Serializer();

    private sealed class SetComponentBatch_Args__Serializer : IRpcSerializer<SetComponentBatch_Args>
    {
        public RpcBuffer Serialize(SetComponentBatch_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 2 matches slots 0 and 1.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, SetComponentBatch_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteString(1, value.BatchDataB64);
        }

        public SetComponentBatch_Args Deserialize(FlatBufferReader reader)
        {
            var value = new SetComponentBatch_Args();
            value.SceneName = reader.ReadString(0);
            // The batch string is stored exactly as read, with no decoding in this record.
            value.BatchDataB64 = reader.ReadString(1);
            return value;
        }
    }
}
