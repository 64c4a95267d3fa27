/*
 * Holds the scene name and entity id for a single-entity request. It converts them to and from an
 * RPC buffer through two slots, written and read in the same order.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class GetEntity_Args : IRpcSerializable<GetEntity_Args>
{
    public string SceneName { get; set; }
    public uint EntityId { get; set; }

    public GetEntity_Args() { }

    public static IRpcSerializer<GetEntity_Args> Serializer { get; } = new GetEntity_Args__Serializer();

    private sealed class GetEntity_Args__Serializer : IRpcSerializer<GetEntity_Args>
    {
        public RpcBuffer Serialize(GetEntity_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 2 matches the two slots WriteFields fills.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, GetEntity_Args value)
        {
            writer.WriteString(0, value.SceneName);
            writer.WriteUInt(1, value.EntityId);
        }

        public GetEntity_Args Deserialize(FlatBufferReader reader)
        {
            var value = new GetEntity_Args();
            value.SceneName = reader.ReadString(0);
            value.EntityId = reader.ReadUInt(1);
            return value;
        }
    }
}
