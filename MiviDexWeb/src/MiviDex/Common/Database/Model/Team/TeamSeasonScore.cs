namespace MiviDex.Common.Database.Model.Team;

/// <summary>
/// One row of the TeamSeasonScores table, keyed by the season and team pair; a stored score
/// overrides the record counted from the season's matches.
/// </summary>
public class TeamSeasonScore
{
    public uint SeasonId { get; set; }

    public uint TeamId { get; set; }

    public uint Wins { get; set; }

    public uint Losses { get; set; }
}
