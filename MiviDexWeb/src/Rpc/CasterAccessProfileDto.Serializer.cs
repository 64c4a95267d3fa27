using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Binary serializer of <see cref="CasterAccessProfileDto"/>; the slots follow the TypeScript
/// client's decodeCasterAccessProfileDto.
/// </summary>
public partial class CasterAccessProfileDto
{
    public static IRpcSerializer<CasterAccessProfileDto> Serializer { get; } = new CasterAccessProfileDto__Serializer();

    private sealed class CasterAccessProfileDto__Serializer : IRpcSerializer<CasterAccessProfileDto>
    {
        public RpcBuffer Serialize(CasterAccessProfileDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // Nine slots, 0 to 8. This count and the indices below must match
            // decodeCasterAccessProfileDto.
            return writer.Finish(9);
        }

        public void WriteFields(FlatBufferWriter writer, CasterAccessProfileDto value)
        {
            // The four Show flags at 3 to 6 sit in the same order as in CasterRemoteVisibilityDto,
            // but at other indices.
            writer.WriteString(0, value.ProfileId);
            writer.WriteString(1, value.Name);
            writer.WriteString(2, value.AccessKey);
            writer.WriteBool(3, value.ShowRoster);
            writer.WriteBool(4, value.ShowEventFeed);
            writer.WriteBool(5, value.ShowTeamfightTools);
            writer.WriteBool(6, value.ShowPostgame);
            writer.WriteString(7, value.InviteUrl);
            writer.WriteString(8, value.InviteUrlWithPassword);
        }

        /// <summary>
        /// Absent strings read as empty and absent flags as false.
        /// </summary>
        public CasterAccessProfileDto Deserialize(FlatBufferReader reader) => new()
        {
            ProfileId = reader.ReadString(0) ?? "",
            Name = reader.ReadString(1) ?? "",
            AccessKey = reader.ReadString(2) ?? "",
            ShowRoster = reader.ReadBool(3),
            ShowEventFeed = reader.ReadBool(4),
            ShowTeamfightTools = reader.ReadBool(5),
            ShowPostgame = reader.ReadBool(6),
            InviteUrl = reader.ReadString(7) ?? "",
            InviteUrlWithPassword = reader.ReadString(8) ?? "",
        };
    }
}
