using MiviDex.Common.Database.Model.Member;

namespace MiviDex.Common.Database.Model.Team;

/// <summary>
/// A team with its roster. The members are the database's own rows, so a change made to one of
/// them is written by the next TeamDatabase.UpdateTeamAsync.
/// </summary>
public class TeamWithMembers : TeamData
{
    public IList<TeamMember> Members { get; set; } = new List<TeamMember>();

    public static TeamWithMembers From(TeamData team, IEnumerable<TeamMember> members)
    {
        var result = new TeamWithMembers { TeamId = team.TeamId, IsDeleted = team.IsDeleted };
        result.CopyTeamFrom(team);
        result.Members = members.ToList();
        return result;
    }
}
