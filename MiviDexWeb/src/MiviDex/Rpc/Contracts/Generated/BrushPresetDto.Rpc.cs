/*
 * Converts a BrushPresetDto to and from a slot-indexed binary table. Serialize creates a
 * FlatBufferWriter, has WriteFields fill slots 0 through 14, and finishes the buffer. Deserialize
 * builds a new object by reading the same slots back. Each property is tied to one slot number on
 * both sides, so a slot's index and its write and read type have to change together.
 */
using System.Buffers.Binary;
using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts.Generated
{
    public static class BrushPresetDto_RpcSerializer
    {
        public static RpcBuffer Serialize(global::MiviDex.Rpc.Contracts.BrushPresetDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The 15 passed here is one more than 14, the highest slot that WriteFields uses.
            return writer.Finish(15);
        }

        public static void WriteFields(FlatBufferWriter writer, global::MiviDex.Rpc.Contracts.BrushPresetDto value)
        {
            // Id and Name are written even when they are null, while the optional strings below
            // are written only when set. Deserialize still reads every slot, so an optional string
            // that was skipped comes back as whatever ReadString returns for a slot that was never
            // written.
            writer.WriteString(0, value.Id);
            writer.WriteString(1, value.Name);
            if (value.Color != null) { writer.WriteString(2, value.Color); }
            writer.WriteFloat(3, value.Width);
            if (value.Layer != null) { writer.WriteString(4, value.Layer); }
            if (value.StartTip != null) { writer.WriteString(5, value.StartTip); }
            if (value.EndTip != null) { writer.WriteString(6, value.EndTip); }
            if (value.LineStyle != null) { writer.WriteString(7, value.LineStyle); }
            writer.WriteFloat(8, value.VanishTime);
            if (value.TimeMode != null) { writer.WriteString(9, value.TimeMode); }
            if (value.AreaMode != null) { writer.WriteString(10, value.AreaMode); }
            if (value.OutlineColor != null) { writer.WriteString(11, value.OutlineColor); }
            // HasOutline is stored as an int in this table, so it has to be read back with
            // ReadInt, as Deserialize does.
            writer.WriteInt(12, value.HasOutline);
            if (value.FillColor != null) { writer.WriteString(13, value.FillColor); }
            writer.WriteFloat(14, value.FillOpacity);
        }

        public static global::MiviDex.Rpc.Contracts.BrushPresetDto Deserialize(FlatBufferReader reader)
        {
            var value = new global::MiviDex.Rpc.Contracts.BrushPresetDto();
            value.Id = reader.ReadString(0);
            value.Name = reader.ReadString(1);
            value.Color = reader.ReadString(2);
            value.Width = reader.ReadFloat(3);
            value.Layer = reader.ReadString(4);
            value.StartTip = reader.ReadString(5);
            value.EndTip = reader.ReadString(6);
            value.LineStyle = reader.ReadString(7);
            value.VanishTime = reader.ReadFloat(8);
            value.TimeMode = reader.ReadString(9);
            value.AreaMode = reader.ReadString(10);
            value.OutlineColor = reader.ReadString(11);
            value.HasOutline = reader.ReadInt(12);
            value.FillColor = reader.ReadString(13);
            value.FillOpacity = reader.ReadFloat(14);
            return value;
        }
    }
}
