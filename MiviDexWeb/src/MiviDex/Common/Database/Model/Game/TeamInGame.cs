namespace MiviDex.Common.Database.Model.Game;

/// <summary>
/// One row of the TeamsInGames table. Position is the team's side, from 1 (blue) to 2 (red).
/// </summary>
public class TeamInGame
{
    public uint GameId { get; set; }

    public uint TeamId { get; set; }

    public uint Position { get; set; }
}
