// Stand-in for the maker's NordeTecIPC library (not served): the serializer its generated cinematic
// messages carry. The library's FlatBuffers layout is not to be had, so these messages cross the RPC
// wire as their UTF-8 JSON (camel case), which the editor reads as the message's opaque bytes.
using System.Text.Json;
using FlatSharp;

namespace NordeTecIPC.LeagueBroadcast.Cinematics;

public sealed class CinematicWireSerializer : ISerializer
{
    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web);

    public static CinematicWireSerializer Instance { get; } = new();

    public int GetMaxSize(object item) => JsonSerializer.SerializeToUtf8Bytes(item, item.GetType(), Options).Length;

    public int Write(SpanWriter writer, Span<byte> destination, object item)
    {
        var bytes = JsonSerializer.SerializeToUtf8Bytes(item, item.GetType(), Options);
        bytes.CopyTo(destination);
        return bytes.Length;
    }
}
