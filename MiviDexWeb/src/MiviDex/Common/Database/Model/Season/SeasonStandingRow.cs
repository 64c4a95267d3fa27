namespace MiviDex.Common.Database.Model.Season;

/// <summary>
/// One team's line in a season's table. Wins and Losses count decided series (a stored season
/// score takes their place); GameWins and GameLosses count finished games with a winner.
/// </summary>
public class SeasonStandingRow
{
    public int Rank { get; set; }

    public uint TeamId { get; set; }

    public string Name { get; set; } = "";

    public string Tag { get; set; } = "";

    public string? IconUri { get; set; }

    public uint Wins { get; set; }

    public uint Losses { get; set; }

    public uint GameWins { get; set; }

    public uint GameLosses { get; set; }
}
