/*
 * Holds the drawing board's strokes in two lists, completed and in progress, as a two-slot RPC
 * table. Both lists are vectors of DrawingStrokeDto tables, each written through that type's
 * WriteFields into the same writer.
 */
using System;
using System.Linq;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

[RpcTable]
public class DrawingStateDto : IRpcSerializable<DrawingStateDto>
{
    /// <summary>
    /// Both lists share one element type. The caller decides which list a stroke goes into, and a
    /// stroke placed in both would be written twice.
    /// </summary>
    public DrawingStrokeDto[] CompletedStrokes { get; set; } = Array.Empty<DrawingStrokeDto>();
    public DrawingStrokeDto[] InProgressStrokes { get; set; } = Array.Empty<DrawingStrokeDto>();

    public static IRpcSerializer<DrawingStateDto> Serializer { get; } = new DrawingStateDto__Serializer();

    private sealed class DrawingStateDto__Serializer : IRpcSerializer<DrawingStateDto>
    {
        public RpcBuffer Serialize(DrawingStateDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, DrawingStateDto value)
        {
            writer.WriteTableVector(0, value.CompletedStrokes, static (w, v) => DrawingStrokeDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(1, value.InProgressStrokes, static (w, v) => DrawingStrokeDto.Serializer.WriteFields(w, v));
        }

        /// <summary>
        /// Each list falls back to an empty array when its vector read returns null, so neither
        /// property is null afterwards.
        /// </summary>
        public DrawingStateDto Deserialize(FlatBufferReader reader) => new()
        {
            CompletedStrokes = (reader.ReadTableVector(0, static r => DrawingStrokeDto.Serializer.Deserialize(r)) ?? []).ToArray(),
            InProgressStrokes = (reader.ReadTableVector(1, static r => DrawingStrokeDto.Serializer.Deserialize(r)) ?? []).ToArray(),
        };
    }
}
