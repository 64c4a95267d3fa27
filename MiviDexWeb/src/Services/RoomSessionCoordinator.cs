using MiviDex.Common.Config;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Rpc.Contracts;
using MiviDex.Rpc.Contracts.Generated;

namespace MiviDex.Web.Services;

/// <summary>
/// Coordinates room-membership lifecycle across <see cref="HubConnectionService"/>
/// reconnects.
///
/// The room-membership intent is held here so that the <c>room.join</c>
/// call can be replayed on reconnect to re-establish membership at the server.
///
/// Lifecycle:
///   - Registered as an IHostedService (singleton). StartAsync probes the
///     current <see cref="HubConnectionService.RpcClient"/>; subscribes to
///     <see cref="HubConnectionService.RpcClientCreated"/> for fresh links.
///   - <see cref="RecordMembership"/> stores the (room, password, clientName,
///     isHost) tuple after a successful <c>room.join</c>; the
///     <see cref="RoomJoined"/> event fires for room-scoped subscribers.
///   - <see cref="ClearMembership"/> drops the intent after <c>room.leave</c>.
///   - On link-attach with intent set, re-issues <c>room.join</c> and
///     dispatches to <see cref="RoomRejoined"/> on success.
///
/// The coordinator keeps a single <c>_intent</c> slot: a user who joins a
/// second room and then reconnects rebinds to the most recently joined room.
/// </summary>
public class RoomSessionCoordinator : IHostedService, IDisposable
{
    private ILogger<RoomSessionCoordinator> _logger;
    private HubConnectionService _hubConnection;
    private IRpcSerializerProvider _serializer;
    private ServerConnectionConfig _config;

    /// <summary>
    /// Serialises mutations to <see cref="_intent"/>, <see cref="_attachedClient"/>,
    /// and <see cref="_attachedHandler"/> between the public API
    /// (<see cref="RecordMembership"/> / <see cref="ClearMembership"/>) and
    /// the link-attach handler chain.
    /// </summary>
    private readonly object _lock = new();

    private MembershipIntent? _intent;
    private RpcClient? _attachedClient;
    private Action? _attachedHandler;

    private volatile bool _disposed;

    public RoomSessionCoordinator(
        ILogger<RoomSessionCoordinator> logger,
        HubConnectionService hubConnection,
        IRpcSerializerProvider serializer,
        ServerConnectionConfig config)
    {
        _logger = logger;
        _hubConnection = hubConnection;
        _serializer = serializer;
        _config = config;
    }

    /// <summary>
    /// Fires after a reconnect observed a live membership and the
    /// coordinator re-issued <c>room.join</c> successfully. Room code should
    /// treat the room as freshly attached.
    /// </summary>
    public event Func<string, Task>? RoomRejoined;

    /// <summary>
    /// Fires after <see cref="RecordMembership"/> records a fresh
    /// (RoomName, Password, ClientName, IsHost) intent.
    ///
    /// Distinct from <see cref="RoomRejoined"/>, which only fires for
    /// reconnect-driven re-joins.
    /// </summary>
    public event Func<string, Task>? RoomJoined;

    /// <summary>Currently-recorded room name, or <c>null</c> when none.</summary>
    public string? CurrentRoomName
    {
        get
        {
            lock (_lock) return _intent?.RoomName;
        }
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Subscribing before probing RpcClient means a client created between the two steps is
        // still seen. AttachTo ignores the duplicate if both paths deliver the same client.
        _hubConnection.RpcClientCreated += OnRpcClientCreated;

        if (_hubConnection.RpcClient is { } existing)
            AttachTo(existing);

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        Dispose();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Persist the current membership intent. Call after a successful
    /// <c>room.join</c>.
    /// </summary>
    /// <param name="roomName">Room the user is joining.</param>
    /// <param name="password">Password used to join (replayed verbatim on reconnect).</param>
    /// <param name="clientName">Display name (replayed verbatim on reconnect).</param>
    /// <param name="isHost"><c>true</c> if the player is the host of the joined room.</param>
    public void RecordMembership(string roomName, string password, string clientName, bool isHost)
    {
        lock (_lock)
            _intent = new MembershipIntent(roomName, password, clientName, isHost);

        // If the link was already up, attach now so a later reconnect
        // replays the join.
        if (_hubConnection.RpcClient is { } existing)
            AttachTo(existing);

        // Handlers run on the thread pool, so the caller does not wait on subscribers. Their
        // completion and ordering relative to the caller's next step are not guaranteed.
        _ = Task.Run(() => RaiseAsync(RoomJoined, nameof(RoomJoined), roomName));
    }

    /// <summary>Clear the membership intent. Call after a successful <c>room.leave</c>.</summary>
    public void ClearMembership(string? roomName = null)
    {
        lock (_lock)
        {
            // With a name given, the intent is cleared only when it matches. A late leave for an
            // older room therefore keeps a newer room's intent.
            if (roomName is null || _intent?.RoomName == roomName)
                _intent = null;
        }
    }

    private void OnRpcClientCreated(RpcClient client) => AttachTo(client);

    private void AttachTo(RpcClient client)
    {
        // This check is outside the lock, so an attach that races Dispose can still subscribe
        // after Dispose has cleared the fields.
        if (_disposed) return;

        lock (_lock)
        {
            // Attaching twice to the same client would subscribe a second handler and replay
            // room.join twice per connect. This happens when StartAsync and RecordMembership both
            // see the same live client.
            if (ReferenceEquals(_attachedClient, client))
                return; // Already attached to this client.

            // Only one client is subscribed at a time. The previous client's handler is removed
            // before the new one is added.
            if (_attachedClient is not null && _attachedHandler is not null)
                _attachedClient.Connected -= _attachedHandler;

            // The handler delegate is kept in _attachedHandler so the same instance can be
            // unsubscribed later. Unsubscribing with a fresh lambda would leave this one attached.
            Action handler = () => OnClientConnectedAsync(client);
            _attachedClient = client;
            _attachedHandler = handler;
            client.Connected += handler;
        }
    }

    /// <summary>
    /// async void is used because Connected takes an Action. Any exception that escapes would go
    /// unobserved, so the whole body stays inside the try and failures are only logged.
    /// </summary>
    private async void OnClientConnectedAsync(RpcClient client)
    {
        try
        {
            MembershipIntent? intent;
            // The intent is snapshotted under the lock and then used outside it, so a
            // ClearMembership racing this handler does not stop the replay already under way.
            lock (_lock) intent = _intent;

            if (_disposed || intent is null) return;

            lock (_lock)
            {
                // Only the most recently attached client may replay the join. A Connected event
                // from a client that has since been replaced is dropped, so two links never both
                // re-issue room.join.
                if (!ReferenceEquals(_attachedClient, client))
                    return; // A newer client/handler won the race.
            }

            _logger.LogInformation(
                "[RoomCoordinator] Link (re)established — re-joining room {RoomName} (isHost={IsHost})",
                intent.RoomName, intent.IsHost);

            var args = new Join_Args
            {
                RoomName = intent.RoomName,
                Password = intent.Password,
                ClientName = intent.ClientName,
                IsHost = intent.IsHost,
                SessionId = _config.EnsureRoomSessionId(),
            };

            byte[] body = _serializer.Serialize(args).ToArrayAndDispose();

            await client.CallRawAsync<RoomDto>("room.join", body);

            _logger.LogInformation("[RoomCoordinator] Re-joined room {RoomName} — notifying room-scoped consumers",
                intent.RoomName);

            await RaiseRoomRejoinedAsync(intent.RoomName);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "[RoomCoordinator] Failed to re-join room after reconnect");
        }
    }

    /// <summary>
    /// Fire the <see cref="RoomRejoined"/> event for the given room name.
    /// Subscribers are invoked sequentially in subscription order;
    /// exceptions in any single handler are logged and do not abort the
    /// chain.
    /// </summary>
    internal Task RaiseRoomRejoinedAsync(string roomName) =>
        RaiseAsync(RoomRejoined, nameof(RoomRejoined), roomName);

    private async Task RaiseAsync(Func<string, Task>? handlers, string eventName, string roomName)
    {
        // GetInvocationList lets each handler be awaited and its failure caught on its own.
        // Invoking the multicast delegate directly would await only the last handler's Task.
        var invocation = handlers?.GetInvocationList();
        if (invocation is null) return;
        foreach (var handler in invocation)
        {
            try
            {
                // Handlers run one after another, so a slow subscriber delays the ones after it.
                await ((Func<string, Task>)handler)(roomName);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex,
                    "[RoomCoordinator] {Event} handler {Handler} failed for room {RoomName}",
                    eventName,
                    handler.Method.DeclaringType?.Name + "." + handler.Method.Name,
                    roomName);
            }
        }
    }

    public void Dispose()
    {
        // The flag is set before unsubscribing, so a Connected event already in flight returns
        // early instead of re-joining.
        _disposed = true;
        _hubConnection.RpcClientCreated -= OnRpcClientCreated;

        lock (_lock)
        {
            if (_attachedClient is not null && _attachedHandler is not null)
                _attachedClient.Connected -= _attachedHandler;

            _attachedClient = null;
            _attachedHandler = null;
        }

        GC.SuppressFinalize(this);
    }

    private sealed record MembershipIntent(
        string RoomName,
        string Password,
        string ClientName,
        bool IsHost);
}
