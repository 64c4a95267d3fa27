using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.Team;

namespace MiviDex.Common.Database.Model.Match;

/// <summary>
/// A series with its teams in stage order and its games in game-number order.
/// </summary>
public class MatchWithGamesAndTeams : MatchData
{
    public List<TeamWithMembers> Teams { get; set; } = new();

    public List<GameWithTeams> Games { get; set; } = new();
}
