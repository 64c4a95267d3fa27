using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.GameLib.PostGame;

/// <summary>
/// The post-game component on air and what it shows: a match, a game, a team side or a player
/// (index 0-9, blue side first), with the component's own settings.
/// </summary>
public class ActiveComponentChangedEventArgs : EventArgs
{
    public ActiveComponentChangedEventArgs()
    {
    }

    public ActiveComponentChangedEventArgs(string componentName, uint? matchId, uint? gameId, Team? team, byte? playerIndex)
    {
        ComponentName = componentName;
        MatchId = matchId;
        GameId = gameId;
        Team = team;
        PlayerIndex = playerIndex;
    }

    public string ComponentName { get; set; } = "";
    public uint? MatchId { get; set; }
    public uint? GameId { get; set; }
    public Team? Team { get; set; }
    public byte? PlayerIndex { get; set; }
    public Dictionary<string, string>? ComponentSettings { get; set; }
}
