/*
 * Packs a scene name, an entity id and a list of byte-sized kind codes into three RPC slots and
 * rebuilds them. The kinds go out as a byte vector rather than a scalar vector with a per-element
 * writer.
 */
using System.Buffers.Binary;
using System.Collections.Generic;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class GetComponents_Args : IRpcSerializable<GetComponents_Args>
{
    public string SceneName { get; set; }
    public uint EntityId { get; set; }
    public IList<byte> Kinds { get; set; }

    public GetComponents_Args() { }

    public static IRpcSerializer<GetComponents_Args> Serializer { get; } = new GetComponents_Args__Serializer();

    private sealed class GetComponents_Args__Serializer : IRpcSerializer<GetComponents_Args>
    {
        public RpcBuffer Serialize(GetComponents_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, GetComponents_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteUInt(1, value.EntityId);
            // Single bytes have no element width or byte order to specify, so WriteByteVector
            // takes the list as it is.
            writer.WriteByteVector(2, value.Kinds);
        }

        public GetComponents_Args Deserialize(FlatBufferReader reader)
        {
            var value = new GetComponents_Args();
            value.SceneName = reader.ReadString(0);
            value.EntityId = reader.ReadUInt(1);
            // A missing kinds vector is replaced by an empty list, so Kinds is not null after
            // Deserialize.
            value.Kinds = reader.ReadByteVector(2) ?? new List<byte>();
            return value;
        }
    }
}
