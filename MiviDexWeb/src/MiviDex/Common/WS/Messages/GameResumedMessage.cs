using MiviDex.Common.Http.WS;

namespace MiviDex.Common.WS.Messages;

/// <summary>
/// Tells the minion overlays that the game clock runs again from GameTime (seconds).
/// </summary>
public class GameResumedMessage : IWebsocketMessage
{
    public GameResumedMessage(float gameTime)
    {
        GameTime = gameTime;
    }

    public string Type => "game-resumed";

    public float GameTime { get; }
}
