using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Binary serializer of <see cref="CasterCommandResultDto"/>; the slots follow the TypeScript
/// client's buildCasterCommandResultDto_Args, so both sides read the same layout.
/// </summary>
public partial class CasterCommandResultDto
{
    public static IRpcSerializer<CasterCommandResultDto> Serializer { get; } = new CasterCommandResultDto__Serializer();

    private sealed class CasterCommandResultDto__Serializer : IRpcSerializer<CasterCommandResultDto>
    {
        public RpcBuffer Serialize(CasterCommandResultDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Three slots, 0 to 2, matching the client's layout.
            return writer.Finish(3);
        }

        public void WriteFields(FlatBufferWriter writer, CasterCommandResultDto value)
        {
            writer.WriteBool(0, value.Ok);
            writer.WriteString(1, value.Error);
            // EntryJson is carried as a plain string; this layer does not parse it.
            writer.WriteString(2, value.EntryJson);
        }

        /// <summary>
        /// An absent Error or EntryJson reads as an empty string.
        /// </summary>
        public CasterCommandResultDto Deserialize(FlatBufferReader reader) => new()
        {
            Ok = reader.ReadBool(0),
            Error = reader.ReadString(1) ?? "",
            EntryJson = reader.ReadString(2) ?? "",
        };
    }
}
