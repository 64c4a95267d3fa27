/*
 * Carries a scene name and a numeric entity id for a script lookup and converts them to and from a
 * flat buffer. WriteFields puts the string in slot 0 and the unsigned 32-bit id in slot 1.
 * Serialize then finishes with 2, the slot count. Deserialize reads both slots back in the same
 * order into a new object.
 */
using System;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
    public sealed class GetEntityScripts_Args : IRpcSerializable<GetEntityScripts_Args>
    {
        public string SceneName { get; set; }
        public System.UInt32 EntityId { get; set; }
        
        public static IRpcSerializer<GetEntityScripts_Args> Serializer { get; } = new GetEntityScripts_Args__Serializer();
        private sealed class GetEntityScripts_Args__Serializer : IRpcSerializer<GetEntityScripts_Args>
        {
            public RpcBuffer Serialize(GetEntityScripts_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // The 2 matches the two slots, 0 and 1, written by WriteFields.
                return writer.Finish(2);
            }
            
            public void WriteFields(FlatBufferWriter writer, GetEntityScripts_Args value)
            {
                writer.WriteString(0, value.SceneName);
                // The id uses the unsigned-int writer. The reader must use ReadUInt on slot 1 with
                // the same width, or the value will not round-trip.
                writer.WriteUInt(1, value.EntityId);
            }
            
            public GetEntityScripts_Args Deserialize(FlatBufferReader reader)
            {
                var instance = new GetEntityScripts_Args();
                instance.SceneName = reader.ReadString(0);
                // A missing or differently typed slot 1 would break this read, so the slot and the
                // type stay paired with the write above.
                instance.EntityId = reader.ReadUInt(1);
                return instance;
            }
        }
    }
}
