/*
 * Forwards game pause and resume events from the controller to all clients as GamePausedMessage
 * and GameResumedMessage with the event's float value. On a game start that is not a mock, it
 * sends a GameResumedMessage carrying the current game time.
 */
using MiviDex.Common.Http.WS;
using MiviDex.Common.WS.Messages;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Event;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Websocket;

public class MinionWebSocketServer : DefaultWebComponentSocketServer<MinionWebSocketServer>
{
    private readonly IngameController _ingameController;

    public MinionWebSocketServer(ILogger<MinionWebSocketServer> logger,
        IngameController ingameController) : base(logger)
    {
        _ingameController = ingameController;
        _ingameController.GameStarted += OnGameStarted;
        _ingameController.GamePaused += OnGamePaused;
        _ingameController.GameResumed += OnGameResumed;
    }

    private void OnGameResumed(object? sender, float e)
    {
        BroadcastAsync(new GameResumedMessage(e));
    }

    private void OnGamePaused(object? sender, float e)
    {
        BroadcastAsync(new GamePausedMessage(e));
    }

    /// <summary>
    /// Sends nothing for mock games, or when no state or no current game info is available.
    /// </summary>
    private void OnGameStarted(object? sender, GameStartedEventArgs e)
    {
        if (e.IsMock) return;
        if (!_ingameController.TryGetState(out var data))
            return;
        if (data.CurrentGameInfo.Value == null)
            return;
        BroadcastAsync(new GameResumedMessage(data.CurrentGameInfo.Value.GameTime));
    }
}
