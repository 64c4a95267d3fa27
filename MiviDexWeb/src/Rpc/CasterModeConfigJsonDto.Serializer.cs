using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Binary serializer of <see cref="CasterModeConfigJsonDto"/>: the JSON text in slot 0, as the
/// TypeScript client's decodeCasterModeConfigJsonDto reads it.
/// </summary>
public partial class CasterModeConfigJsonDto
{
    public static IRpcSerializer<CasterModeConfigJsonDto> Serializer { get; } = new CasterModeConfigJsonDto__Serializer();

    private sealed class CasterModeConfigJsonDto__Serializer : IRpcSerializer<CasterModeConfigJsonDto>
    {
        public RpcBuffer Serialize(CasterModeConfigJsonDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, CasterModeConfigJsonDto value)
        {
            writer.WriteString(0, value.Json);
        }

        public CasterModeConfigJsonDto Deserialize(FlatBufferReader reader) => new()
        {
            Json = reader.ReadString(0) ?? "",
        };
    }
}
