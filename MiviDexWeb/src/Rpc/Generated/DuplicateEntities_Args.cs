/*
 * Carries a scene name and a list of entity ids for an RPC call. The ids are stored in slot 1 as a
 * vector of 4-byte little-endian unsigned integers, beside the name string in slot 0.
 */
using System.Buffers.Binary;
using System.Collections.Generic;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class DuplicateEntities_Args : IRpcSerializable<DuplicateEntities_Args>
{
    public string SceneName { get; set; }
    public IList<uint> EntityIds { get; set; }

    public DuplicateEntities_Args() { }

    public static IRpcSerializer<DuplicateEntities_Args> Serializer { get; } = new DuplicateEntities_Args__Serializer();

    private sealed class DuplicateEntities_Args__Serializer : IRpcSerializer<DuplicateEntities_Args>
    {
        public RpcBuffer Serialize(DuplicateEntities_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, DuplicateEntities_Args value)
        {
            writer.WriteString(0, value.SceneName);
            // Each id takes 4 bytes in little-endian order on any host, so id 258 becomes 02 01 00
            // 00. The 4 must match the width of a uint.
            writer.WriteScalarVector<uint>(1, value.EntityIds, 4,
                (s, v) => BinaryPrimitives.WriteUInt32LittleEndian(s, v));
        }

        public DuplicateEntities_Args Deserialize(FlatBufferReader reader)
        {
            var value = new DuplicateEntities_Args();
            value.SceneName = reader.ReadString(0);
            // A missing vector becomes an empty list, so EntityIds can be enumerated without a
            // null check after a round trip.
            value.EntityIds = reader.ReadScalarVector<uint>(1, 4,
                (s) => BinaryPrimitives.ReadUInt32LittleEndian(s)) ?? new List<uint>();
            return value;
        }
    }
}
