using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// Binary serializer of <see cref="DrawingStrokeDto"/>; the slots follow the TypeScript client's
/// buildDrawingStrokeDto_Args, so both sides read the same layout.
/// </summary>
public partial class DrawingStrokeDto : IRpcSerializable<DrawingStrokeDto>
{
    public static IRpcSerializer<DrawingStrokeDto> Serializer { get; } = new DrawingStrokeDto__Serializer();

    private sealed class DrawingStrokeDto__Serializer : IRpcSerializer<DrawingStrokeDto>
    {
        public RpcBuffer Serialize(DrawingStrokeDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Sixteen slots, 0 through 15, are written below. Keep this count in step when a field
            // is added or removed.
            return writer.Finish(16);
        }

        public void WriteFields(FlatBufferWriter writer, DrawingStrokeDto value)
        {
            writer.WriteString(0, value.StrokeId);
            writer.WriteBool(1, value.IsArea);
            writer.WriteBool(2, value.HasOutline);
            writer.WriteString(3, value.FillColor);
            writer.WriteString(4, value.Color);
            writer.WriteFloat(5, value.Width);
            writer.WriteInt(6, value.Layer);
            writer.WriteFloat(7, value.VanishTime);
            writer.WriteInt(8, value.TimeMode);
            writer.WriteInt(9, value.StartTip);
            writer.WriteInt(10, value.EndTip);
            writer.WriteInt(11, value.LineStyle);
            // Each point is written into this same writer through Vector3Dto's WriteFields, not
            // Serialize. The points therefore travel inside this buffer as nested tables.
            writer.WriteTableVector<Vector3Dto>(12, value.Points, (w, v) => Vector3Dto.Serializer.WriteFields(w, v));
            // The element size 4 matches a float written little-endian. A 10-point stroke
            // therefore takes 40 bytes in this vector.
            writer.WriteScalarVector<float>(13, value.PointGameTimes, 4, (s, v) => BinaryPrimitives.WriteSingleLittleEndian(s, v));
            writer.WriteUInt(14, value.AnchorNetworkId);
            writer.WriteScalarVector<float>(15, value.Pressures, 4, (s, v) => BinaryPrimitives.WriteSingleLittleEndian(s, v));
        }

        public DrawingStrokeDto Deserialize(FlatBufferReader reader) => new()
        {
                StrokeId = reader.ReadString(0),
                IsArea = reader.ReadBool(1),
                HasOutline = reader.ReadBool(2),
                FillColor = reader.ReadString(3),
                Color = reader.ReadString(4),
                Width = reader.ReadFloat(5),
                Layer = reader.ReadInt(6),
                VanishTime = reader.ReadFloat(7),
                TimeMode = reader.ReadInt(8),
                StartTip = reader.ReadInt(9),
                EndTip = reader.ReadInt(10),
                LineStyle = reader.ReadInt(11),
                Points = (reader.ReadTableVector<Vector3Dto>(12, r => Vector3Dto.Serializer.Deserialize(r)) ?? Array.Empty<Vector3Dto>()).ToArray(),
                PointGameTimes = (reader.ReadScalarVector<float>(13, 4, s => BinaryPrimitives.ReadSingleLittleEndian(s)) ?? Array.Empty<float>()).ToArray(),
                AnchorNetworkId = reader.ReadUInt(14),
                Pressures = (reader.ReadScalarVector<float>(15, 4, s => BinaryPrimitives.ReadSingleLittleEndian(s)) ?? Array.Empty<float>()).ToArray(),
        };
    }
}
