namespace MiviDex.Common.Database.Model.Match;

/// <summary>
/// A series at a glance: one summary a game, in game order.
/// </summary>
public class MatchOverviewData
{
    public List<MatchOverviewGameSummary> Games { get; set; } = new();
}
