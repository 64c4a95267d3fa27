namespace MiviDex.Common.Database.Model.Team;

/// <summary>
/// A team's series record (wins and losses) in one season.
/// </summary>
public class TeamScore
{
    public uint Wins { get; set; }

    public uint Losses { get; set; }
}
