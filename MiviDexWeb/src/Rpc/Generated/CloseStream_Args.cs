/*
 * Packs the asset name for a stream-close request into a flat buffer and reads it back. Serialize
 * creates a writer, lets WriteFields put AssetName in slot 0, then finishes the buffer.
 * Deserialize builds a new instance from that same slot.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
    public sealed class CloseStream_Args : IRpcSerializable<CloseStream_Args>
    {
        public string AssetName { get; set; }
        
        /// <summary>
        /// Created once and shared through this static property. The nested serializer has no
        /// fields, so concurrent callers share no per-call state.
        /// </summary>
        public static IRpcSerializer<CloseStream_Args> Serializer { get; } = new CloseStream_Args__Serializer();
        private sealed class CloseStream_Args__Serializer : IRpcSerializer<CloseStream_Args>
        {
            public RpcBuffer Serialize(CloseStream_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // Finish gets 1, the number of slots WriteFields fills (only slot 0). Adding a
                // field here keeps these two in step.
                return writer.Finish(1);
            }
            
            public void WriteFields(FlatBufferWriter writer, CloseStream_Args value)
            {
                writer.WriteString(0, value.AssetName);
            }
            
            public CloseStream_Args Deserialize(FlatBufferReader reader)
            {
                var instance = new CloseStream_Args();
                // The slot index must match the one WriteFields uses, or the name is read from the
                // wrong field.
                instance.AssetName = reader.ReadString(0);
                return instance;
            }
        }
    }
}
