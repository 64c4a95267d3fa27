using System;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class Respond_Args : IRpcSerializable<Respond_Args>
{
    public Guid Id { get; set; }
    public bool Accepted { get; set; }

    public static IRpcSerializer<Respond_Args> Serializer { get; } = new Respond_Args_Serializer();

    private sealed class Respond_Args_Serializer : IRpcSerializer<Respond_Args>
    {
        public RpcBuffer Serialize(Respond_Args value)
        {
            var builder = new FlatBufferWriter();
            WriteFields(builder, value);
            return builder.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, Respond_Args value)
        {
            writer.WriteBool(1, value.Accepted);
        }

        public Respond_Args Deserialize(FlatBufferReader reader) => new()
        {
            Accepted = reader.ReadBool(1),
        };
    }
}
