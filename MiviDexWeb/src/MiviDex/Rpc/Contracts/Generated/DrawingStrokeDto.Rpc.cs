/*
 * Encodes a single drawing stroke into 16 slots and decodes it back. The first slots hold identity
 * and style: the id, area and outline flags, fill and stroke colors, width, layer, vanish time,
 * and integer codes for time mode, tips and line style. These are followed by the point list,
 * per-point game times, an anchor id and pressures. Points go through Vector3Dto's serializer as
 * nested tables, and game times and pressures are packed as 4-byte little-endian floats.
 */
using System;
using System.Buffers.Binary;
using System.Linq;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts.Generated
{
    public static class DrawingStrokeDto_RpcSerializer
    {
        public static RpcBuffer Serialize(global::MiviDex.Rpc.Contracts.DrawingStrokeDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(16);
        }

        public static void WriteFields(FlatBufferWriter writer, global::MiviDex.Rpc.Contracts.DrawingStrokeDto value)
        {
            writer.WriteString(0, value.StrokeId);
            writer.WriteBool(1, value.IsArea);
            // In this table HasOutline is a bool and Layer is an int, while the brush preset table
            // uses an int and a string, so the two tables cannot be decoded with each other's
            // deserializers.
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
            // Points is written as a vector of nested tables, each holding X, Y and Z.
            writer.WriteTableVector<global::MiviDex.Rpc.Contracts.Vector3Dto>(12, value.Points, (w, v) => global::MiviDex.Rpc.Contracts.Vector3Dto.Serializer.WriteFields(w, v));
            // Each element takes 4 bytes, the size the reader passes for slot 13. For example,
            // five game times take 20 bytes of element data.
            writer.WriteScalarVector<float>(13, value.PointGameTimes, 4, (s, v) => BinaryPrimitives.WriteSingleLittleEndian(s, v));
            writer.WriteUInt(14, value.AnchorNetworkId);
            writer.WriteScalarVector<float>(15, value.Pressures, 4, (s, v) => BinaryPrimitives.WriteSingleLittleEndian(s, v));
        }

        public static global::MiviDex.Rpc.Contracts.DrawingStrokeDto Deserialize(FlatBufferReader reader)
        {
            var value = new global::MiviDex.Rpc.Contracts.DrawingStrokeDto();
            value.StrokeId = reader.ReadString(0);
            value.IsArea = reader.ReadBool(1);
            value.HasOutline = reader.ReadBool(2);
            value.FillColor = reader.ReadString(3);
            value.Color = reader.ReadString(4);
            value.Width = reader.ReadFloat(5);
            value.Layer = reader.ReadInt(6);
            value.VanishTime = reader.ReadFloat(7);
            value.TimeMode = reader.ReadInt(8);
            value.StartTip = reader.ReadInt(9);
            value.EndTip = reader.ReadInt(10);
            value.LineStyle = reader.ReadInt(11);
            value.Points = (reader.ReadTableVector<global::MiviDex.Rpc.Contracts.Vector3Dto>(12, r => global::MiviDex.Rpc.Contracts.Vector3Dto.Serializer.Deserialize(r)) ?? Array.Empty<global::MiviDex.Rpc.Contracts.Vector3Dto>()).ToArray();
            value.PointGameTimes = (reader.ReadScalarVector<float>(13, 4, s => BinaryPrimitives.ReadSingleLittleEndian(s)) ?? Array.Empty<float>()).ToArray();
            value.AnchorNetworkId = reader.ReadUInt(14);
            // If the reader returns null for slot 15, Pressures becomes a zero-length array rather
            // than null.
            value.Pressures = (reader.ReadScalarVector<float>(15, 4, s => BinaryPrimitives.ReadSingleLittleEndian(s)) ?? Array.Empty<float>()).ToArray();
            return value;
        }
    }
}
