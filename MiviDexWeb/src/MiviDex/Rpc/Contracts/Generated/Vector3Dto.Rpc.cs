/*
 * Encodes a Vector3Dto as three float slots, with X, Y and Z in slots 0, 1 and 2, and decodes them
 * in the same order into a new object. Serialize finishes a standalone three-slot buffer.
 * WriteFields writes into the caller's writer, so it can write into a writer that another table
 * owns.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts.Generated
{
    public static class Vector3Dto_RpcSerializer
    {
        public static RpcBuffer Serialize(global::MiviDex.Rpc.Contracts.Vector3Dto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(3);
        }

        public static void WriteFields(FlatBufferWriter writer, global::MiviDex.Rpc.Contracts.Vector3Dto value)
        {
            writer.WriteFloat(0, value.X);
            writer.WriteFloat(1, value.Y);
            writer.WriteFloat(2, value.Z);
        }

        public static global::MiviDex.Rpc.Contracts.Vector3Dto Deserialize(FlatBufferReader reader)
        {
            var value = new global::MiviDex.Rpc.Contracts.Vector3Dto();
            value.X = reader.ReadFloat(0);
            value.Y = reader.ReadFloat(1);
            value.Z = reader.ReadFloat(2);
            return value;
        }
    }
}
