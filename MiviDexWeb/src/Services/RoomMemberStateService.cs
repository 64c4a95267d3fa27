/*
 * Tracks whether a game is running locally, as in-game or ready, from the game start and end
 * events. It sends that state to the server's room.set_state call for the current room. The room
 * name is learned from the room coordinator's join and rejoin events, and each of those events
 * publishes the current state straight away. A change in state publishes only when a room is
 * already known. A shared lock guards the room name and the state.
 */
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Web.Rpc.Generated;
using Farsight;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services;

/// <summary>
/// Tracks the local game state (in-game or ready) from the game start and end events and
/// publishes it to the joined room as the member's state, re-publishing on every room join
/// and rejoin.
/// </summary>
public class RoomMemberStateService : IHostedService
{
    /// <summary>
    /// These values are also compared against the active host's state in RoomRoleReconciler.
    /// </summary>
    public const string InGame = "in-game";
    public const string Ready = "ready";

    private readonly ILogger<RoomMemberStateService> _logger;
    private readonly HubConnectionService _hubConnection;
    private readonly RoomSessionCoordinator _roomCoordinator;
    private readonly IRpcSerializerProvider _serializer;
    private readonly object _lock = new();
    /// <summary>
    /// Null until the first join or rejoin event; until then, state changes are recorded but not
    /// published.
    /// </summary>
    private string? _roomName;
    private string _state = Ready;

    public RoomMemberStateService(
        ILogger<RoomMemberStateService> logger,
        HubConnectionService hubConnection,
        RoomSessionCoordinator roomCoordinator,
        IRpcSerializerProvider serializer)
    {
        _logger = logger;
        _hubConnection = hubConnection;
        _roomCoordinator = roomCoordinator;
        _serializer = serializer;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        LeagueConnector.GameStarted += OnGameStarted;
        LeagueConnector.GameEnded += OnGameEnded;
        _roomCoordinator.RoomJoined += OnRoomEnteredAsync;
        _roomCoordinator.RoomRejoined += OnRoomEnteredAsync;
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        LeagueConnector.GameStarted -= OnGameStarted;
        LeagueConnector.GameEnded -= OnGameEnded;
        _roomCoordinator.RoomJoined -= OnRoomEnteredAsync;
        _roomCoordinator.RoomRejoined -= OnRoomEnteredAsync;
        return Task.CompletedTask;
    }

    private void OnGameStarted(object? sender, EventArgs e) => Set(InGame);
    private void OnGameEnded(object? sender, EventArgs e) => Set(Ready);

    /// <summary>
    /// Reads the state under the lock and then publishes it outside the lock. This re-sends the
    /// state after a reconnect, even when it has not changed.
    /// </summary>
    private Task OnRoomEnteredAsync(string roomName)
    {
        string state;
        lock (_lock)
        {
            _roomName = roomName;
            state = _state;
        }
        return PublishAsync(roomName, state);
    }

    private void Set(string state)
    {
        string? roomName;
        lock (_lock)
        {
            // A repeated event with the same state returns early, so nothing is logged or
            // published.
            if (_state == state) return;
            _state = state;
            roomName = _roomName;
        }

        _logger.LogInformation("[MemberState] Local member state → {State}", state);

        if (roomName != null)
        {
            // Not awaited. PublishAsync catches all exceptions itself, so the discarded task does
            // not fault.
            _ = PublishAsync(roomName, state);
        }
    }

    private async Task PublishAsync(string roomName, string state)
    {
        try
        {
            var rpc = _hubConnection.RpcClient;
            // With no connected RPC client the publish is skipped silently; the next join or
            // rejoin sends the state again.
            if (rpc is null || !rpc.IsConnected) return;

            var args = new SetMemberState_Args { RoomName = roomName, State = state };
            var payload = _serializer.Serialize(args).ToArrayAndDispose();
            await rpc.CallRawAsync("room.set_state", payload, CancellationToken.None);
            _logger.LogInformation("[MemberState] Published {State} for room {RoomName}", state, roomName);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[MemberState] Failed to publish {State} for room {RoomName}", state, roomName);
        }
    }
}
