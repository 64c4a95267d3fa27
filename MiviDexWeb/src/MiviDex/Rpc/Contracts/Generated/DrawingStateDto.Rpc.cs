/*
 * Encodes drawing state as two lists of strokes: completed strokes in slot 0 and in-progress
 * strokes in slot 1. Each stroke is written through DrawingStrokeDto.Serializer.WriteFields into
 * the same writer. Decoding reads each list with the matching Deserialize and turns a missing list
 * into an empty array, so both properties are non-null after Deserialize.
 */
using System;
using System.Buffers.Binary;
using System.Linq;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts.Generated
{
    public static class DrawingStateDto_RpcSerializer
    {
        public static RpcBuffer Serialize(global::MiviDex.Rpc.Contracts.DrawingStateDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The table has only two slots, so 2 is passed to Finish.
            return writer.Finish(2);
        }

        public static void WriteFields(FlatBufferWriter writer, global::MiviDex.Rpc.Contracts.DrawingStateDto value)
        {
            writer.WriteTableVector<global::MiviDex.Rpc.Contracts.DrawingStrokeDto>(0, value.CompletedStrokes, (w, v) => global::MiviDex.Rpc.Contracts.DrawingStrokeDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector<global::MiviDex.Rpc.Contracts.DrawingStrokeDto>(1, value.InProgressStrokes, (w, v) => global::MiviDex.Rpc.Contracts.DrawingStrokeDto.Serializer.WriteFields(w, v));
        }

        public static global::MiviDex.Rpc.Contracts.DrawingStateDto Deserialize(FlatBufferReader reader)
        {
            var value = new global::MiviDex.Rpc.Contracts.DrawingStateDto();
            value.CompletedStrokes = (reader.ReadTableVector<global::MiviDex.Rpc.Contracts.DrawingStrokeDto>(0, r => global::MiviDex.Rpc.Contracts.DrawingStrokeDto.Serializer.Deserialize(r)) ?? Array.Empty<global::MiviDex.Rpc.Contracts.DrawingStrokeDto>()).ToArray();
            // Each list is decoded separately, so a stroke encoded in both lists comes back as two
            // distinct objects.
            value.InProgressStrokes = (reader.ReadTableVector<global::MiviDex.Rpc.Contracts.DrawingStrokeDto>(1, r => global::MiviDex.Rpc.Contracts.DrawingStrokeDto.Serializer.Deserialize(r)) ?? Array.Empty<global::MiviDex.Rpc.Contracts.DrawingStrokeDto>()).ToArray();
            return value;
        }
    }
}
