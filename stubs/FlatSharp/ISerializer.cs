// Stand-in for FlatSharp (not served here): the serializer calls HybridRpcSerializerProvider makes.
namespace FlatSharp;

public interface ISerializer
{
    int GetMaxSize(object item);

    int Write(SpanWriter writer, Span<byte> destination, object item);
}
