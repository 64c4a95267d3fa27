using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiviDex.Common.Database.Model.Member;

/// <summary>
/// Reads a role from its name (any case) or its number and writes it as its name. An unknown
/// name or number reads as Unknown.
/// </summary>
public class TeamMemberRoleJsonConverter : JsonConverter<TeamMemberRole>
{
    public override TeamMemberRole Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Number && reader.TryGetInt32(out var number))
        {
            return Enum.IsDefined(typeof(TeamMemberRole), number) ? (TeamMemberRole)number : TeamMemberRole.Unknown;
        }
        if (reader.TokenType == JsonTokenType.String)
        {
            var text = reader.GetString();
            if (int.TryParse(text, out number))
            {
                return Enum.IsDefined(typeof(TeamMemberRole), number) ? (TeamMemberRole)number : TeamMemberRole.Unknown;
            }
            return Enum.TryParse<TeamMemberRole>(text, true, out var role) ? role : TeamMemberRole.Unknown;
        }
        throw new JsonException($"Cannot read a team member role from {reader.TokenType}");
    }

    public override void Write(Utf8JsonWriter writer, TeamMemberRole value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString());
    }
}
