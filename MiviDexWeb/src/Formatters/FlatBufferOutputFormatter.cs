using System.Buffers;
using FlatSharp;
using Microsoft.AspNetCore.Mvc.Formatters;

namespace MiviDex.Web.Formatters;

/// <summary>
/// Writes a value that carries its own FlatBuffers serializer (<see cref="IFlatBufferSerializable"/>)
/// as the binary body of the response.
/// </summary>
public sealed class FlatBufferOutputFormatter : OutputFormatter
{
    public const string MediaType = "application/x-flatbuffers";

    public FlatBufferOutputFormatter()
    {
        SupportedMediaTypes.Add(MediaType);
    }

    /// <summary>
    /// Only types that carry their own serializer are accepted, which keeps the cast in
    /// WriteResponseBodyAsync valid.
    /// </summary>
    protected override bool CanWriteType(Type? type) =>
        type != null && typeof(IFlatBufferSerializable).IsAssignableFrom(type);

    public override async Task WriteResponseBodyAsync(OutputFormatterWriteContext context)
    {
        var value = (IFlatBufferSerializable)context.Object!;
        // The rented array may be larger than the maximum size, so only the written byte count is
        // sent.
        var buffer = ArrayPool<byte>.Shared.Rent(value.Serializer.GetMaxSize(value));
        try
        {
            var written = value.Serializer.Write(default, buffer, value);
            await context.HttpContext.Response.Body.WriteAsync(buffer.AsMemory(0, written));
        }
        finally
        {
            // The array is returned even when serializing or writing fails, so the pool does not
            // lose it.
            ArrayPool<byte>.Shared.Return(buffer);
        }
    }
}
