/*
 * Writes and reads a CasterPageStateDto as a three-slot table: PageId in slot 0, Name in slot 1
 * and Order as an int in slot 2. WriteFields takes its writer from the caller and never calls
 * Finish, so it can write into a writer that someone else finishes. Serialize is the standalone
 * path and finishes with three slots.
 */
using System.Buffers.Binary;
using System.Linq;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts.Generated
{
    public static class CasterPageStateDto_RpcSerializer
    {
        public static RpcBuffer Serialize(global::MiviDex.Rpc.Contracts.CasterPageStateDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(3);
        }

        public static void WriteFields(FlatBufferWriter writer, global::MiviDex.Rpc.Contracts.CasterPageStateDto value)
        {
            writer.WriteString(0, value.PageId);
            writer.WriteString(1, value.Name);
            writer.WriteInt(2, value.Order);
        }

        public static global::MiviDex.Rpc.Contracts.CasterPageStateDto Deserialize(FlatBufferReader reader)
        {
            var value = new global::MiviDex.Rpc.Contracts.CasterPageStateDto();
            value.PageId = reader.ReadString(0);
            value.Name = reader.ReadString(1);
            value.Order = reader.ReadInt(2);
            return value;
        }
    }
}
