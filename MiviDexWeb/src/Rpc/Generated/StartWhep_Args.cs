/*
 * Holds an asset name, an endpoint URL and an optional bearer token, and moves them to and from a
 * flat buffer. WriteFields stores the first two in slots 0 and 1 every time and the token in slot
 * 2 only when it is non-null. Serialize then finishes with 3. Deserialize reads slots 0 to 2 back
 * into a fresh object.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
    public sealed class StartWhep_Args : IRpcSerializable<StartWhep_Args>
    {
        public string AssetName { get; set; }
        
        public string EndpointUrl { get; set; }
        
        public string BearerToken { get; set; }
        
        public static IRpcSerializer<StartWhep_Args> Serializer { get; } = new StartWhep_Args__Serializer();
        private sealed class StartWhep_Args__Serializer : IRpcSerializer<StartWhep_Args>
        {
            public RpcBuffer Serialize(StartWhep_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // The 3 covers slot indices 0 to 2, whether or not the token slot gets written.
                return writer.Finish(3);
            }
            
            public void WriteFields(FlatBufferWriter writer, StartWhep_Args value)
            {
                writer.WriteString(0, value.AssetName);
                writer.WriteString(1, value.EndpointUrl);
                // A null BearerToken skips slot 2 entirely, so a missing token is not written at
                // all.
                if (value.BearerToken != null)
                {
                    writer.WriteString(2, value.BearerToken);
                }
            }
            
            public StartWhep_Args Deserialize(FlatBufferReader reader)
            {
                var instance = new StartWhep_Args();
                instance.AssetName = reader.ReadString(0);
                instance.EndpointUrl = reader.ReadString(1);
                // Slot 2 is read unconditionally. When the token was skipped, the value comes from
                // ReadString's handling of an absent slot.
                instance.BearerToken = reader.ReadString(2);
                return instance;
            }
        }
    }
}
