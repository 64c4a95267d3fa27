namespace MiviDex.GameLib.Ingame;

/// <summary>
/// How the program was started. Broadcast and Server load the general web services; Local and
/// Replay also read the game through the local game data source.
/// </summary>
public enum ServerMode
{
    Broadcast,
    Server,
    Local,
    Replay
}
