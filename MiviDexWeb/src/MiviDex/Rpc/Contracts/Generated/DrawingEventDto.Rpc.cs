/*
 * Encodes one drawing event into an 18-slot table and decodes it back. Slots 0 and 1 hold the room
 * name and event type. The remaining slots carry stroke data: the id, colors, area and outline
 * flags, width, layer, timing, tip and line-style codes, the point list, per-point game times, an
 * anchor id and pressures. Points are written as nested Vector3Dto tables, while game times and
 * pressures are packed float vectors. On decode every vector becomes an array, and an absent one
 * becomes an empty array.
 */
using System;
using System.Buffers.Binary;
using System.Linq;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts.Generated
{
    public static class DrawingEventDto_RpcSerializer
    {
        public static RpcBuffer Serialize(global::MiviDex.Rpc.Contracts.DrawingEventDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(18);
        }

        public static void WriteFields(FlatBufferWriter writer, global::MiviDex.Rpc.Contracts.DrawingEventDto value)
        {
            writer.WriteString(0, value.RoomName);
            writer.WriteString(1, value.EventType);
            writer.WriteString(2, value.StrokeId);
            // Color is at slot 3 here but at slot 4 in the stroke table, so event slots and stroke
            // slots are not related by a fixed offset and have to be matched field by field.
            writer.WriteString(3, value.Color);
            writer.WriteBool(4, value.IsArea);
            writer.WriteBool(5, value.HasOutline);
            writer.WriteString(6, value.FillColor);
            writer.WriteFloat(7, value.Width);
            writer.WriteInt(8, value.Layer);
            writer.WriteFloat(9, value.VanishTime);
            writer.WriteInt(10, value.TimeMode);
            writer.WriteInt(11, value.StartTip);
            writer.WriteInt(12, value.EndTip);
            writer.WriteInt(13, value.LineStyle);
            writer.WriteTableVector<global::MiviDex.Rpc.Contracts.Vector3Dto>(14, value.Points, (w, v) => global::MiviDex.Rpc.Contracts.Vector3Dto.Serializer.WriteFields(w, v));
            // Each float is written as 4 little-endian bytes, the same element size and byte order
            // the reader uses at slot 15, so the encoding does not depend on the host's byte
            // order. For example, three game times take 12 bytes of element data.
            writer.WriteScalarVector<float>(15, value.PointGameTimes, 4, (s, v) => BinaryPrimitives.WriteSingleLittleEndian(s, v));
            // AnchorNetworkId is an unsigned 32-bit value, written with WriteUInt and read with
            // ReadUInt.
            writer.WriteUInt(16, value.AnchorNetworkId);
            writer.WriteScalarVector<float>(17, value.Pressures, 4, (s, v) => BinaryPrimitives.WriteSingleLittleEndian(s, v));
        }

        public static global::MiviDex.Rpc.Contracts.DrawingEventDto Deserialize(FlatBufferReader reader)
        {
            var value = new global::MiviDex.Rpc.Contracts.DrawingEventDto();
            value.RoomName = reader.ReadString(0);
            value.EventType = reader.ReadString(1);
            value.StrokeId = reader.ReadString(2);
            value.Color = reader.ReadString(3);
            value.IsArea = reader.ReadBool(4);
            value.HasOutline = reader.ReadBool(5);
            value.FillColor = reader.ReadString(6);
            value.Width = reader.ReadFloat(7);
            value.Layer = reader.ReadInt(8);
            value.VanishTime = reader.ReadFloat(9);
            value.TimeMode = reader.ReadInt(10);
            value.StartTip = reader.ReadInt(11);
            value.EndTip = reader.ReadInt(12);
            value.LineStyle = reader.ReadInt(13);
            value.Points = (reader.ReadTableVector<global::MiviDex.Rpc.Contracts.Vector3Dto>(14, r => global::MiviDex.Rpc.Contracts.Vector3Dto.Serializer.Deserialize(r)) ?? Array.Empty<global::MiviDex.Rpc.Contracts.Vector3Dto>()).ToArray();
            // Nothing here checks that PointGameTimes or Pressures have the same length as Points;
            // each array keeps whatever length was encoded.
            value.PointGameTimes = (reader.ReadScalarVector<float>(15, 4, s => BinaryPrimitives.ReadSingleLittleEndian(s)) ?? Array.Empty<float>()).ToArray();
            value.AnchorNetworkId = reader.ReadUInt(16);
            value.Pressures = (reader.ReadScalarVector<float>(17, 4, s => BinaryPrimitives.ReadSingleLittleEndian(s)) ?? Array.Empty<float>()).ToArray();
            return value;
        }
    }
}
