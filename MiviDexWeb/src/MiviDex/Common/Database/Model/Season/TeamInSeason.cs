namespace MiviDex.Common.Database.Model.Season;

/// <summary>
/// One row of the TeamsInSeasons table: a team that plays in a season.
/// </summary>
public class TeamInSeason
{
    public uint SeasonId { get; set; }

    public uint TeamId { get; set; }
}
