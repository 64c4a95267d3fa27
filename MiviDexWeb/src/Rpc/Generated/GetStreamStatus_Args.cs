/*
 * Wraps the asset name for a stream-status query and round-trips it through a flat buffer.
 * Serialize hands a fresh writer to WriteFields, which stores AssetName in slot 0. It then
 * finishes the buffer with a one-slot count. Deserialize restores the name from slot 0.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
    public sealed class GetStreamStatus_Args : IRpcSerializable<GetStreamStatus_Args>
    {
        public string AssetName { get; set; }
        
        /// <summary>
        /// This one static, field-free serializer instance is shared by all callers.
        /// </summary>
        public static IRpcSerializer<GetStreamStatus_Args> Serializer { get; } = new GetStreamStatus_Args__Serializer();
        private sealed class GetStreamStatus_Args__Serializer : IRpcSerializer<GetStreamStatus_Args>
        {
            public RpcBuffer Serialize(GetStreamStatus_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // The 1 equals the number of slots written, which is only slot 0 for AssetName.
                return writer.Finish(1);
            }
            
            public void WriteFields(FlatBufferWriter writer, GetStreamStatus_Args value)
            {
                writer.WriteString(0, value.AssetName);
            }
            
            public GetStreamStatus_Args Deserialize(FlatBufferReader reader)
            {
                var instance = new GetStreamStatus_Args();
                // Slot 0 here mirrors the write side. The two indices must change together.
                instance.AssetName = reader.ReadString(0);
                return instance;
            }
        }
    }
}
