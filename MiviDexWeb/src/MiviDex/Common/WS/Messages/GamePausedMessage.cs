using MiviDex.Common.Http.WS;

namespace MiviDex.Common.WS.Messages;

/// <summary>
/// Tells the minion overlays that the game clock stopped at GameTime (seconds).
/// </summary>
public class GamePausedMessage : IWebsocketMessage
{
    public GamePausedMessage(float gameTime)
    {
        GameTime = gameTime;
    }

    public string Type => "game-paused";

    public float GameTime { get; }
}
