using System.Text.Json.Serialization;

namespace MiviDex.Common.Database.Model.Member;

/// <summary>
/// What a team member does. Only players take part in a game's roster.
/// </summary>
[JsonConverter(typeof(TeamMemberRoleJsonConverter))]
public enum TeamMemberRole
{
    Unknown = 0,
    Player = 1,
    Coach = 2,
    Manager = 3,
    Analyst = 4,
    Substitute = 5,
}
