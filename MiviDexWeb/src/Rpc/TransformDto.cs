/*
 * Carries an entity transform for RPC: position, rotation and scale as nested tables, plus an
 * optional parent id. Position and Scale both go through Vec3Dto's serializer, and Rotation goes
 * through QuaternionDto's. The three nested tables are always written, and the parent id is
 * written only when it has a value.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class TransformDto : IRpcSerializable<TransformDto>
{
    /// <summary>
    /// These start as new instances so the unconditional WriteTable calls in WriteFields have an
    /// object to write when a caller sets none.
    /// </summary>
    public Vec3Dto Position { get; set; } = new();
    public QuaternionDto Rotation { get; set; } = new();
    public Vec3Dto Scale { get; set; } = new();
    public uint? ParentId { get; set; }

    private sealed class TransformDto__Serializer : IRpcSerializer<TransformDto>
    {
        public RpcBuffer Serialize(TransformDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 4 covers the three nested tables in slots 0–2 and the parent id in slot 3.
            return writer.Finish(4);
        }

        public void WriteFields(FlatBufferWriter writer, TransformDto value)
        {
            // Unlike ComponentDto, these calls do no null check, because the properties are
            // initialised to instances.
            writer.WriteTable(0, value.Position, (writer, value) => Vec3Dto.Serializer.WriteFields(writer, value));
            writer.WriteTable(1, value.Rotation, (writer, value) => QuaternionDto.Serializer.WriteFields(writer, value));
            writer.WriteTable(2, value.Scale, (writer, value) => Vec3Dto.Serializer.WriteFields(writer, value));
            // A null ParentId leaves slot 3 unwritten. A value of 0 is still written, since only
            // null is tested.
            if (value.ParentId is not null)
                writer.WriteUInt(3, value.ParentId.Value);
        }

        public TransformDto Deserialize(FlatBufferReader reader)
        {
            var value = new TransformDto();
            value.Position = reader.ReadTable(0, reader => Vec3Dto.Serializer.Deserialize(reader));
            value.Rotation = reader.ReadTable(1, reader => QuaternionDto.Serializer.Deserialize(reader));
            value.Scale = reader.ReadTable(2, reader => Vec3Dto.Serializer.Deserialize(reader));
            // ReadUInt's result is stored directly into the nullable ParentId.
            value.ParentId = reader.ReadUInt(3);
            return value;
        }
    }

    public static IRpcSerializer<TransformDto> Serializer { get; } = new TransformDto__Serializer();
}
