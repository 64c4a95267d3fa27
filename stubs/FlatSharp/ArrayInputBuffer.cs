// Stand-in for FlatSharp (not served here): an input buffer over a byte array, given to a
// serializer's Parse.
namespace FlatSharp;

public sealed class ArrayInputBuffer
{
    public ArrayInputBuffer(byte[] buffer)
    {
        Buffer = buffer;
    }

    public byte[] Buffer { get; }
}
