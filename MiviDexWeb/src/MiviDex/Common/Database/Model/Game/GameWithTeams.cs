using MiviDex.Common.Database.Model.Team;

namespace MiviDex.Common.Database.Model.Game;

/// <summary>
/// A game with its teams in side order: Teams[0] plays side 1, Teams[1] side 2.
/// </summary>
public class GameWithTeams : GameData
{
    public List<TeamWithMembers> Teams { get; set; } = new();
}
