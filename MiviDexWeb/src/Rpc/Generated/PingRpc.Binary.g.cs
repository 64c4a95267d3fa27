using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class Echo_Args : IRpcSerializable<Echo_Args>
{
    public string Message { get; set; }

    public static IRpcSerializer<Echo_Args> Serializer { get; } = new Echo_Args_Serializer();

    private sealed class Echo_Args_Serializer : IRpcSerializer<Echo_Args>
    {
        public RpcBuffer Serialize(Echo_Args value)
        {
            var builder = new FlatBufferWriter();
            WriteFields(builder, value);
            return builder.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, Echo_Args value)
        {
            writer.WriteString(0, value.Message);
        }

        public Echo_Args Deserialize(FlatBufferReader reader) => new()
        {
            Message = reader.ReadString(0),
        };
    }
}
