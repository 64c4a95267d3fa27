namespace MiviDex.Common.Database.Model.Team;

/// <summary>
/// Where a team is used: the seasons, matches and games that name it.
/// </summary>
public class TeamUsage
{
    public uint TeamId { get; set; }

    public int SeasonCount { get; set; }

    public int MatchCount { get; set; }

    public int GameCount { get; set; }
}
