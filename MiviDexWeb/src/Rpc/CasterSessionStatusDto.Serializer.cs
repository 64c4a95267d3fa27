using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Binary serializer of <see cref="CasterSessionStatusDto"/>; the slots follow the TypeScript
/// client's decodeCasterSessionStatusDto (visibility a nested table, profiles a table vector).
/// </summary>
public partial class CasterSessionStatusDto
{
    public static IRpcSerializer<CasterSessionStatusDto> Serializer { get; } = new CasterSessionStatusDto__Serializer();

    private sealed class CasterSessionStatusDto__Serializer : IRpcSerializer<CasterSessionStatusDto>
    {
        public RpcBuffer Serialize(CasterSessionStatusDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Ten slots, 0 to 9, including the nested table at 7 and the vector at 9.
            return writer.Finish(10);
        }

        public void WriteFields(FlatBufferWriter writer, CasterSessionStatusDto value)
        {
            writer.WriteBool(0, value.Active);
            writer.WriteBool(1, value.Entitled);
            writer.WriteString(2, value.RoomName);
            writer.WriteString(3, value.InviteUrl);
            writer.WriteString(4, value.InviteUrlWithPassword);
            writer.WriteString(5, value.Password);
            writer.WriteString(6, value.Error);
            // Visibility is written as a nested table through its own WriteFields, so its indices
            // 0 to 3 are separate from this table's.
            writer.WriteTable(7, value.Visibility, CasterRemoteVisibilityDto.Serializer.WriteFields);
            writer.WriteBool(8, value.AutoStart);
            // Each profile is written as a table in a vector at slot 9.
            writer.WriteTableVector(9, value.Profiles, CasterAccessProfileDto.Serializer.WriteFields);
        }

        /// <summary>
        /// Absent strings read as empty. Absent Profiles read as an empty array rather than null.
        /// </summary>
        public CasterSessionStatusDto Deserialize(FlatBufferReader reader) => new()
        {
            Active = reader.ReadBool(0),
            Entitled = reader.ReadBool(1),
            RoomName = reader.ReadString(2) ?? "",
            InviteUrl = reader.ReadString(3) ?? "",
            InviteUrlWithPassword = reader.ReadString(4) ?? "",
            Password = reader.ReadString(5) ?? "",
            Error = reader.ReadString(6) ?? "",
            Visibility = reader.ReadTable(7, CasterRemoteVisibilityDto.Serializer.Deserialize),
            AutoStart = reader.ReadBool(8),
            Profiles = reader.ReadTableVector(9, CasterAccessProfileDto.Serializer.Deserialize)?.ToArray() ?? [],
        };
    }
}
