using MiviDex.Common.Data;

namespace MiviDex.Common.Database.Model.Match;

/// <summary>
/// One team's score and champions in a game of a series overview.
/// </summary>
public class MatchOverviewTeamSummary
{
    public uint TeamId { get; set; }

    public int Kills { get; set; }

    public int Deaths { get; set; }

    public int Assists { get; set; }

    public List<SimpleChampionData> Picks { get; set; } = new();
}
