using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Member;
using MiviDex.Common.Database.Model.Season;
using MiviDex.Common.Database.Model.Team;

namespace MiviDex.Common.Database;

/// <summary>
/// Sends manual edits to the hosted workspace instead of the local database while one is
/// focused (IsHostedManualWriteActive). Each call sends one mutation; a refused one throws.
/// </summary>
public interface IHostedManualGateway
{
    /// <summary>
    /// Callers check this before each write and route through the gateway only while it is true.
    /// </summary>
    bool IsHostedManualWriteActive { get; }

    /// <summary>
    /// For operations that have no hosted route.
    /// </summary>
    void ThrowUnsupported(string operation);

    /// <summary>
    /// Create routes return the id the workspace assigned to the new row.
    /// </summary>
    Task<uint> RouteCreateTeamAsync(TeamWithMembers team);
    Task RouteUpdateTeamAsync(TeamWithMembers team);
    Task RouteDeleteTeamAsync(uint teamId);
    Task RouteSetTeamActiveAsync(uint teamId, bool isActive);
    Task<string?> RouteSetTeamIconAsync(uint teamId, string base64OrDataUrl);

    Task<uint> RouteCreateMemberAsync(TeamMember member);
    Task RouteUpdateMemberAsync(TeamMember member);
    Task RouteDeleteMemberAsync(uint memberId);

    Task<uint> RouteCreateSeasonAsync(SeasonData season);
    Task RouteUpdateSeasonAsync(SeasonData season);
    Task RouteDeleteSeasonAsync(uint seasonId);
    Task RouteSetSeasonActiveAsync(uint seasonId);
    Task<string?> RouteSetSeasonIconAsync(uint seasonId, string base64OrDataUrl);

    Task<uint> RouteCreateMatchAsync(MatchData match, IReadOnlyList<uint> teamIds);
    Task RouteUpdateMatchAsync(MatchWithGamesAndTeams match);
    Task RouteUpdateMatchFormatAsync(MatchWithGamesAndTeams match, int bestOf);
    Task RouteUpdateMatchTeamsAsync(uint matchId, IReadOnlyList<uint> teamIds);
    Task RouteDeleteMatchAsync(uint matchId);

    Task RouteSetGameCompleteAsync(uint gameId, bool isComplete);
    Task RouteSetGameDateAsync(uint gameId, DateTime? date);

    /// <summary>
    /// Sets the stored score of a team in a season; standings use it in place of the counted series
    /// results.
    /// </summary>
    Task RouteSetTeamSeasonScoreAsync(uint seasonId, uint teamId, uint wins, uint losses);
}
