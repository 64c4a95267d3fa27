/*
 * Wraps a scene name for an event subscription and converts it to and from a flat buffer.
 * Serialize passes a new writer to WriteFields, which places SceneName in slot 0. It then finishes
 * the buffer with 1. Deserialize fills a fresh instance from slot 0.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
    public sealed class SubscribeEvents_Args : IRpcSerializable<SubscribeEvents_Args>
    {
        public string SceneName { get; set; }
        
        /// <summary>
        /// One field-free serializer instance is created when the type initialises and is shared
        /// thereafter.
        /// </summary>
        public static IRpcSerializer<SubscribeEvents_Args> Serializer { get; } = new SubscribeEvents_Args__Serializer();
        private sealed class SubscribeEvents_Args__Serializer : IRpcSerializer<SubscribeEvents_Args>
        {
            public RpcBuffer Serialize(SubscribeEvents_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // The 1 matches the single slot, 0, that WriteFields writes.
                return writer.Finish(1);
            }
            
            public void WriteFields(FlatBufferWriter writer, SubscribeEvents_Args value)
            {
                writer.WriteString(0, value.SceneName);
            }
            
            public SubscribeEvents_Args Deserialize(FlatBufferReader reader)
            {
                var instance = new SubscribeEvents_Args();
                // This must read the same slot 0 that WriteFields wrote SceneName to, or the
                // round-trip breaks.
                instance.SceneName = reader.ReadString(0);
                return instance;
            }
        }
    }
}
