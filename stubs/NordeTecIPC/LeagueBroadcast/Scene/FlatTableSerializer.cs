// Stand-in for the maker's NordeTecIPC library (not served): the serializer FlatSharp generates for a
// table. This stand-in writes the table as UTF-8 JSON, which both ends of this program read back.
using System.Text;
using System.Text.Json;
using FlatSharp;

namespace NordeTecIPC.LeagueBroadcast.Scene;

public sealed class FlatTableSerializer<T> : ISerializer
{
    public int GetMaxSize(object item) => Encoding.UTF8.GetMaxByteCount(JsonSerializer.Serialize((T)item).Length);

    public int Write(SpanWriter writer, Span<byte> destination, object item) =>
        Encoding.UTF8.GetBytes(JsonSerializer.Serialize((T)item), destination);

    public T Parse<TInputBuffer>(TInputBuffer buffer)
    {
        var bytes = buffer is ArrayInputBuffer input ? input.Buffer : throw new ArgumentException("Unsupported input buffer.");
        return JsonSerializer.Deserialize<T>(bytes.AsSpan().TrimEnd((byte)0)) ?? throw new InvalidDataException($"Empty {typeof(T).Name}.");
    }
}
