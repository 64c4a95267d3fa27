using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>A hosted workspace and the caller's role in it.</summary>
public class WorkspaceDto : IRpcSerializable<WorkspaceDto>
{
    public static IRpcSerializer<WorkspaceDto> Serializer { get; } = new DtoSerializer();

    public string WorkspaceId { get; set; } = "";
    public string Name { get; set; } = "";
    public string Slug { get; set; } = "";
    public string Role { get; set; } = "";
    public string CreatedAt { get; set; } = "";
    /// <summary>
    /// This Revision is a signed long, unlike RoomDto.Revision, which is a ulong. The two are not
    /// interchangeable on the wire.
    /// </summary>
    public long Revision { get; set; }

    private sealed class DtoSerializer : IRpcSerializer<WorkspaceDto>
    {
        public RpcBuffer Serialize(WorkspaceDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Six slots are filled, 0 to 5. Raise this count together with WriteFields.
            return writer.Finish(6);
        }

        public void WriteFields(FlatBufferWriter writer, WorkspaceDto value)
        {
            writer.WriteString(0, value.WorkspaceId);
            writer.WriteString(1, value.Name);
            writer.WriteString(2, value.Slug);
            writer.WriteString(3, value.Role);
            writer.WriteString(4, value.CreatedAt);
            writer.WriteLong(5, value.Revision);
        }

        /// <summary>
        /// All five strings fall back to empty when absent, which keeps the non-null defaults above
        /// after a read.
        /// </summary>
        public WorkspaceDto Deserialize(FlatBufferReader reader) => new()
        {
            WorkspaceId = reader.ReadString(0) ?? "",
            Name = reader.ReadString(1) ?? "",
            Slug = reader.ReadString(2) ?? "",
            Role = reader.ReadString(3) ?? "",
            CreatedAt = reader.ReadString(4) ?? "",
            Revision = reader.ReadLong(5),
        };
    }
}
