// Stand-in for FlatSharp (not served here): the writer strategy handed to ISerializer.Write.
namespace FlatSharp;

public struct SpanWriter
{
}
