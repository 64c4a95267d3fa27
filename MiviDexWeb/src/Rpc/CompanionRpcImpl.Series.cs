using MiviDex.Common.Database.Model.Match;

namespace MiviDex.Web.Rpc;

public sealed partial class CompanionRpcImpl
{
    /// <summary>
    /// One entry of the phone's series list: the match name, or its teams' tags when it has none;
    /// a series counts as completed on the same terms SelectSeries refuses it.
    /// </summary>
    private static CompanionSeriesSummaryDto BuildSeriesSummary(MatchWithGamesAndTeams match)
    {
        var label = !string.IsNullOrWhiteSpace(match.Name)
            ? match.Name
            : match.Teams.Count > 0
                ? string.Join(" vs ", match.Teams.Select(team => string.IsNullOrWhiteSpace(team.Tag) ? team.Name : team.Tag))
                : $"Series {match.MatchId}";

        return new CompanionSeriesSummaryDto
        {
            Id = match.MatchId,
            Label = label,
            Completed = match.LifecycleState == MatchLifecycleState.Completed || match.WinnerId.HasValue,
        };
    }
}
