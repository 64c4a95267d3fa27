using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

// The table serializers of the advisory DTOs, with the field indices the advisory TypeScript client reads.

public partial class LocalizedTextDto : IRpcSerializable<LocalizedTextDto>
{
    /// <summary>
    /// One stateless serializer instance is shared by all callers.
    /// </summary>
    public static IRpcSerializer<LocalizedTextDto> Serializer { get; } = new LocalizedTextDto__Serializer();

    private sealed class LocalizedTextDto__Serializer : IRpcSerializer<LocalizedTextDto>
    {
        public RpcBuffer Serialize(LocalizedTextDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // The count passed to Finish equals the number of slots written, 0 and 1. A new field
            // takes the next index and raises this count.
            return writer.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, LocalizedTextDto value)
        {
            // The indices are the layout the TypeScript client reads, so renumbering or reordering
            // them breaks decoding.
            writer.WriteString(0, value.Locale);
            writer.WriteString(1, value.Text);
        }

        /// <summary>
        /// Absent strings come back as empty, never null.
        /// </summary>
        public LocalizedTextDto Deserialize(FlatBufferReader reader) => new()
        {
            Locale = reader.ReadString(0) ?? "",
            Text = reader.ReadString(1) ?? "",
        };
    }
}

public partial class AdvisoryDto : IRpcSerializable<AdvisoryDto>
{
    public static IRpcSerializer<AdvisoryDto> Serializer { get; } = new AdvisoryDto__Serializer();

    private sealed class AdvisoryDto__Serializer : IRpcSerializer<AdvisoryDto>
    {
        public RpcBuffer Serialize(AdvisoryDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Ten slots, 0 to 9, the same as the indices written below.
            return writer.Finish(10);
        }

        public void WriteFields(FlatBufferWriter writer, AdvisoryDto value)
        {
            writer.WriteString(0, value.Id);
            writer.WriteInt(1, value.Revision);
            writer.WriteString(2, value.Severity);
            writer.WriteBool(3, value.Dismissible);
            writer.WriteLong(4, value.UpdatedAt);
            // Nested entries go through WriteFields rather than Serialize, so they are written as
            // tables inside this buffer.
            writer.WriteTableVector(5, value.Title, (w, v) => LocalizedTextDto.Serializer.WriteFields(w, v));
            writer.WriteTableVector(6, value.Body, (w, v) => LocalizedTextDto.Serializer.WriteFields(w, v));
            writer.WriteString(7, value.LinkUrl);
            writer.WriteTableVector(8, value.LinkLabel, (w, v) => LocalizedTextDto.Serializer.WriteFields(w, v));
            writer.WriteString(9, value.Signal);
        }

        /// <summary>
        /// Absent vectors come back as empty lists, and absent strings as empty strings.
        /// </summary>
        public AdvisoryDto Deserialize(FlatBufferReader reader) => new()
        {
            Id = reader.ReadString(0) ?? "",
            Revision = reader.ReadInt(1),
            Severity = reader.ReadString(2) ?? "",
            Dismissible = reader.ReadBool(3),
            UpdatedAt = reader.ReadLong(4),
            Title = reader.ReadTableVector(5, r => LocalizedTextDto.Serializer.Deserialize(r)) ?? new List<LocalizedTextDto>(),
            Body = reader.ReadTableVector(6, r => LocalizedTextDto.Serializer.Deserialize(r)) ?? new List<LocalizedTextDto>(),
            LinkUrl = reader.ReadString(7) ?? "",
            LinkLabel = reader.ReadTableVector(8, r => LocalizedTextDto.Serializer.Deserialize(r)) ?? new List<LocalizedTextDto>(),
            Signal = reader.ReadString(9) ?? "",
        };
    }
}
