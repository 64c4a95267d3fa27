/*
 * Carries a stream source's name, format string and auto-start flag as a three-slot RPC table. Its
 * serializer writes and reads the slots in the same order.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class StreamSourceDto : IRpcSerializable<StreamSourceDto>
{
    /// <summary>
    /// Both strings default to empty rather than null, which is why WriteFields writes them without
    /// a null check.
    /// </summary>
    public string StreamName { get; set; } = "";
    public string Format { get; set; } = "";
    public bool AutoStart { get; set; }

    private sealed class StreamSourceDto__Serializer : IRpcSerializer<StreamSourceDto>
    {
        public RpcBuffer Serialize(StreamSourceDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 3 covers slots 0–2.
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, StreamSourceDto value)
        {
            writer.WriteString(0, value.StreamName);
            writer.WriteString(1, value.Format);
            writer.WriteBool(2, value.AutoStart);
        }

        public StreamSourceDto Deserialize(FlatBufferReader reader)
        {
            var value = new StreamSourceDto();
            value.StreamName = reader.ReadString(0);
            value.Format = reader.ReadString(1);
            value.AutoStart = reader.ReadBool(2);
            return value;
        }
    }

    public static IRpcSerializer<StreamSourceDto> Serializer { get; } = new StreamSourceDto__Serializer();
}
