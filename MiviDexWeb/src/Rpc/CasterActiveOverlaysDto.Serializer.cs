using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Binary serializer of <see cref="CasterActiveOverlaysDto"/>: the overlay names as a string
/// vector in slot 0, as the TypeScript client's decodeCasterActiveOverlaysDto reads it.
/// </summary>
public partial class CasterActiveOverlaysDto
{
    public static IRpcSerializer<CasterActiveOverlaysDto> Serializer { get; } = new CasterActiveOverlaysDto__Serializer();

    private sealed class CasterActiveOverlaysDto__Serializer : IRpcSerializer<CasterActiveOverlaysDto>
    {
        public RpcBuffer Serialize(CasterActiveOverlaysDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, CasterActiveOverlaysDto value)
        {
            writer.WriteStringVector(0, value.Overlays);
        }

        public CasterActiveOverlaysDto Deserialize(FlatBufferReader reader) => new()
        {
            Overlays = reader.ReadStringVector(0)?.ToArray() ?? [],
        };
    }
}
