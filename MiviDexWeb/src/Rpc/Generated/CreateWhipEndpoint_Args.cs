/*
 * Holds the asset name for creating an endpoint and moves it to and from a flat buffer. The shared
 * Serializer writes AssetName into slot 0 through WriteFields and then finishes with a count of 1.
 * Deserialize reads slot 0 into a new instance.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
    public sealed class CreateWhipEndpoint_Args : IRpcSerializable<CreateWhipEndpoint_Args>
    {
        public string AssetName { get; set; }
        
        /// <summary>
        /// A single stateless serializer is built at type initialisation and reused for every call.
        /// </summary>
        public static IRpcSerializer<CreateWhipEndpoint_Args> Serializer { get; } = new CreateWhipEndpoint_Args__Serializer();
        private sealed class CreateWhipEndpoint_Args__Serializer : IRpcSerializer<CreateWhipEndpoint_Args>
        {
            public RpcBuffer Serialize(CreateWhipEndpoint_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                return writer.Finish(1);
            }
            
            public void WriteFields(FlatBufferWriter writer, CreateWhipEndpoint_Args value)
            {
                // AssetName is written without a null check. Whatever value it holds goes straight
                // to the writer's slot 0.
                writer.WriteString(0, value.AssetName);
            }
            
            public CreateWhipEndpoint_Args Deserialize(FlatBufferReader reader)
            {
                var instance = new CreateWhipEndpoint_Args();
                // This reads the same slot 0 that WriteFields wrote. Renumbering one side without
                // the other would break round-tripping.
                instance.AssetName = reader.ReadString(0);
                return instance;
            }
        }
    }
}
