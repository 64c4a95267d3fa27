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
            return builder.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, Respond_Args value)
        {
            writer.WriteBool(1, value.Accepted);
            writer.WriteString(2, value.Id.ToString());
        }

        public Respond_Args Deserialize(FlatBufferReader reader) => new()
        {
            Accepted = reader.ReadBool(1),
            Id = Guid.TryParse(reader.ReadString(2), out var id) ? id : Guid.Empty,
        };
    }
}
