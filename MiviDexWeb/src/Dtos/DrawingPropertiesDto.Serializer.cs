using MiviDex.Rpc;

namespace MiviDex.Web.Dtos;

/// <summary>
/// Binary serializer of <see cref="DrawingPropertiesDto"/>; the slots follow the TypeScript client's
/// buildDrawingPropertiesDto_Args, so both sides read the same layout.
/// </summary>
public partial class DrawingPropertiesDto
{
    public static IRpcSerializer<DrawingPropertiesDto> Serializer { get; } = new DrawingPropertiesDto__Serializer();

    private sealed class DrawingPropertiesDto__Serializer : IRpcSerializer<DrawingPropertiesDto>
    {
        public RpcBuffer Serialize(DrawingPropertiesDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The slot count is 12, for slots 0 to 11 below. It must grow with any new field.
            return writer.Finish(12);
        }

        public void WriteFields(FlatBufferWriter writer, DrawingPropertiesDto value)
        {
            writer.WriteBool(0, value.Active);
            writer.WriteString(1, value.Color);
            writer.WriteFloat(2, value.Width);
            writer.WriteString(3, value.Layer);
            writer.WriteString(4, value.StartTip);
            writer.WriteString(5, value.EndTip);
            writer.WriteFloat(6, value.VanishTime);
            writer.WriteString(7, value.TimeMode);
            writer.WriteBool(8, value.AnchorMode);
            writer.WriteUInt(9, value.SelectedAnchorNetworkId);
            // Each target is written through the child's WriteFields, so the targets live inside
            // this buffer instead of as separate buffers.
            writer.WriteTableVector<DrawingAnchorTargetDto>(10, value.AnchorTargets, (w, v) => DrawingAnchorTargetDto.Serializer.WriteFields(w, v));
            // The slot number, not the place in this method, fixes the wire layout. This stays
            // slot 11 after the vector.
            writer.WriteUInt(11, value.CameraLockNetworkId);
        }

        /// <summary>
        /// An absent anchor vector becomes an empty list, and absent strings become empty strings.
        /// </summary>
        public DrawingPropertiesDto Deserialize(FlatBufferReader reader) => new()
        {
            Active = reader.ReadBool(0),
            Color = reader.ReadString(1) ?? string.Empty,
            Width = reader.ReadFloat(2),
            Layer = reader.ReadString(3) ?? string.Empty,
            StartTip = reader.ReadString(4) ?? string.Empty,
            EndTip = reader.ReadString(5) ?? string.Empty,
            VanishTime = reader.ReadFloat(6),
            TimeMode = reader.ReadString(7) ?? string.Empty,
            AnchorMode = reader.ReadBool(8),
            SelectedAnchorNetworkId = reader.ReadUInt(9),
            AnchorTargets = (reader.ReadTableVector<DrawingAnchorTargetDto>(10, r => DrawingAnchorTargetDto.Serializer.Deserialize(r)) ?? Array.Empty<DrawingAnchorTargetDto>()).ToList(),
            CameraLockNetworkId = reader.ReadUInt(11),
        };
    }
}
