using MiviDex.Rpc;

namespace MiviDex.Rpc.Contracts;

/// <summary>
/// A room on the server with its members; Revision counts the room's changes so a client can
/// spot a missed event.
/// </summary>
public class RoomDto : IRpcSerializable<RoomDto>
{
    public static IRpcSerializer<RoomDto> Serializer { get; } = new DtoSerializer();

    public string RoomName { get; set; } = "";
    public string RoomType { get; set; } = "";
    public bool HasPassword { get; set; }
    public string CreatedAt { get; set; } = "";
    public string LastActivityAt { get; set; } = "";
    public IList<RoomMemberDto> Members { get; set; } = new List<RoomMemberDto>();
    public string OwnMemberId { get; set; } = "";
    /// <summary>
    /// Revision is unsigned and goes through WriteULong. WorkspaceDto.Revision is a signed long, so
    /// the two do not share a wire type.
    /// </summary>
    public ulong Revision { get; set; }

    private sealed class DtoSerializer : IRpcSerializer<RoomDto>
    {
        public RpcBuffer Serialize(RoomDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Eight slots are filled, 0 to 7. Raise this count together with WriteFields.
            return writer.Finish(8);
        }

        public void WriteFields(FlatBufferWriter writer, RoomDto value)
        {
            writer.WriteString(0, value.RoomName);
            writer.WriteString(1, value.RoomType);
            writer.WriteBool(2, value.HasPassword);
            writer.WriteString(3, value.CreatedAt);
            writer.WriteString(4, value.LastActivityAt);
            // Members are nested through RoomMemberDto's WriteFields, so they live inside this
            // room's buffer.
            writer.WriteTableVector(5, value.Members, (w, v) => RoomMemberDto.Serializer.WriteFields(w, v));
            writer.WriteString(6, value.OwnMemberId);
            writer.WriteULong(7, value.Revision);
        }

        /// <summary>
        /// Every string and the member list fall back to empty when absent, so the non-null
        /// defaults declared above still hold after a read.
        /// </summary>
        public RoomDto Deserialize(FlatBufferReader reader) => new()
        {
            RoomName = reader.ReadString(0) ?? "",
            RoomType = reader.ReadString(1) ?? "",
            HasPassword = reader.ReadBool(2),
            CreatedAt = reader.ReadString(3) ?? "",
            LastActivityAt = reader.ReadString(4) ?? "",
            Members = reader.ReadTableVector(5, r => RoomMemberDto.Serializer.Deserialize(r)) ?? new List<RoomMemberDto>(),
            OwnMemberId = reader.ReadString(6) ?? "",
            Revision = reader.ReadULong(7),
        };
    }
}
