/*
 * Carries a scene name and the ids of the entities to remove. The ids are sent in slot 1 as a
 * vector of 4-byte little-endian unsigned integers, beside the name string in slot 0.
 */
using System.Buffers.Binary;
using System.Collections.Generic;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated;

public sealed class RemoveEntities_Args : IRpcSerializable<RemoveEntities_Args>
{
    public string SceneName { get; set; }
    public IList<uint> EntityIds { get; set; }

    public RemoveEntities_Args() { }

    public static IRpcSerializer<RemoveEntities_Args> Serializer { get; } = new RemoveEntities_Args__Serializer();

    private sealed class RemoveEntities_Args__Serializer : IRpcSerializer<RemoveEntities_Args>
    {
        public RpcBuffer Serialize(RemoveEntities_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, RemoveEntities_Args value)
        {
            writer.WriteString(0, value.SceneName);
            // The element size 4 and the little-endian writer pair with the reader below. For
            // example, three ids take 12 bytes of element data.
            writer.WriteScalarVector<uint>(1, value.EntityIds, 4,
                (s, v) => BinaryPrimitives.WriteUInt32LittleEndian(s, v));
        }

        public RemoveEntities_Args Deserialize(FlatBufferReader reader)
        {
            var value = new RemoveEntities_Args();
            value.SceneName = reader.ReadString(0);
            // A null result becomes an empty list, so an absent vector decodes the same as one
            // holding no ids.
            value.EntityIds = reader.ReadScalarVector<uint>(1, 4,
                (s) => BinaryPrimitives.ReadUInt32LittleEndian(s)) ?? new List<uint>();
            return value;
        }
    }
}
