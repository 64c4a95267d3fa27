// Stand-in for FlatSharp (not served here): a type that carries its own FlatSharp serializer.
namespace FlatSharp;

public interface IFlatBufferSerializable
{
    ISerializer Serializer { get; }
}
