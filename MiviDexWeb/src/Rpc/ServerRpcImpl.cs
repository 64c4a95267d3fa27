/*
 * Backs the web client's server RPC surface: connecting to the hub, joining, creating and leaving
 * rooms, drawing sync, mirror and camera receive, host claim and release, and reads from the
 * server's debug HTTP endpoints. Room calls serialize an args object and send it through the hub's
 * current RpcClient under method names such as "room.join", then update persisted config, the
 * mirror status and a per-room state tracker. Each RoomStateTracker holds the latest RoomDto for
 * one room name, merges pushed room events into it, and writes every new state to bounded channels
 * that feed SubscribeRoomState streams. A join records membership before attaching a one-time
 * rejoin handler, which after a reconnect refreshes tracker state, rebinds event subscriptions and
 * restarts mirror and camera receive. Disconnect, leave and disabling sync all run StopMirrorAsync
 * to drop host flags and stop receiving and broadcasting.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Threading.Channels;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Rpc.Contracts;
using MiviDex.Rpc.Contracts.Generated;
using MiviDex.Common.Config;
using MiviDex.Web.Rpc.Generated;
using MiviDex.Web.Services;
using Serilog;
using ILogger = Serilog.ILogger;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Besides forwarding calls, keeps connection-level state of its own: the room name of the last
/// successful join and this client's member id in it, both reset by Disconnect and by leaving that
/// same room.
/// </summary>
public class ServerRpcImpl : IServerRpc
{
    private static readonly ILogger Logger = global::Serilog.Log.ForContext<ServerRpcImpl>();

    private readonly HubConnectionService _hub;
    private readonly RoomSessionCoordinator _roomCoordinator;
    private readonly DrawingSyncBridge _drawingBridge;
    /// <summary>
    /// Disconnect stops every caster session, while LeaveRoom stops only those whose
    /// CurrentRoomName equals the room being left.
    /// </summary>
    private readonly IEnumerable<ICasterSessionController> _casterSessions;
    private readonly ServerConnectionConfig _config;
    private readonly IRpcSerializerProvider _serializer;
    private readonly MirrorSyncStatus _mirrorStatus;
    private readonly IMirrorReceiveService _mirrorReceive;
    private readonly ICameraReceiveService _cameraReceive;
    private readonly CameraSyncHostService _cameraSyncHost;
    private readonly RoomRoleReconciler _roleReconciler;
    /// <summary>
    /// Keyed by the server-resolved room name that JoinRoom gets back, or by whatever name
    /// SubscribeRoomState is given. No code in this class removes an entry, so a tracker and its
    /// subscriber list outlive leaves and reconnects.
    /// </summary>
    private readonly ConcurrentDictionary<string, RoomStateTracker> _roomStateTrackers = new();
    /// <summary>
    /// 0 or 1, flipped atomically in EnsureRejoinHandler so OnRoomRejoinedAsync is attached to
    /// RoomRejoined at most once, however many joins or EnableMirrorReceive calls happen.
    /// </summary>
    private int _rejoinHandlerAttached;
    /// <summary>
    /// Empty means unknown. JoinRoom sets it from the server's OwnMemberId or falls back to the
    /// room session id, a rejoin may replace it, and ClaimHost copies it into the mirror status.
    /// </summary>
    private string _ownMemberId = "";

    /// <summary>
    /// The room name the CURRENTLY-tracked room connection belongs to (the server-canonical
    /// name returned by the last successful join). Intentionally decoupled from the mirror
    /// <c>CurrentRoomName</c>, which is cleared when mirroring stops.
    /// </summary>
    public string? CurrentJoinedRoomName { get; private set; }

    public ServerRpcImpl(HubConnectionService hubConnection, RoomSessionCoordinator roomCoordinator, DrawingSyncBridge drawingBridge, IEnumerable<ICasterSessionController> casterSessions, ServerConnectionConfig config, IRpcSerializerProvider serializer, MirrorSyncStatus mirrorStatus, IMirrorReceiveService mirrorReceive, ICameraReceiveService cameraReceive, CameraSyncHostService cameraSyncHost, RoomRoleReconciler roleReconciler)
    {
        _hub = hubConnection;
        _roomCoordinator = roomCoordinator;
        _drawingBridge = drawingBridge;
        _casterSessions = casterSessions;
        _config = config;
        _serializer = serializer;
        _mirrorStatus = mirrorStatus;
        _mirrorReceive = mirrorReceive;
        _cameraReceive = cameraReceive;
        _cameraSyncHost = cameraSyncHost;
        _roleReconciler = roleReconciler;
    }

    /// <summary>
    /// Built synchronously from current values. CurrentRoomName here comes from the drawing bridge,
    /// not from CurrentJoinedRoomName, so it can be null while a room is joined but sync is off.
    /// </summary>
    public Task<ServerStatusDto> Status()
    {
        return Task.FromResult(new ServerStatusDto
        {
            Connected = _hub.IsConnected,
            ServerUrl = _config.ServerUrl,
            SyncEnabled = _drawingBridge.IsSyncEnabled,
            CurrentRoomName = _drawingBridge.CurrentRoomName,
            LastRoomName = _config.LastRoomName,
            LastRoomPassword = _config.LastRoomPassword,
            LastServerUrl = _config.LastServerUrl,
            AutoConnect = _config.AutoConnect,
            DefaultServerUrl = "wss://broadcast.example/ws/rpc",
            MemberDisplayName = _config.MemberDisplayName
        });
    }

    public async Task<bool> Connect(string? serverUrl)
    {
        var url = string.IsNullOrWhiteSpace(serverUrl) ? _config.ServerUrl : serverUrl.Trim();

        await _hub.ConnectAsync(url);

        // Config is written only after the hub reports a live connection, so a failed connect
        // leaves the saved URLs as they were; an exception from ConnectAsync propagates before
        // this point.
        if (_hub.IsConnected)
        {
            // Only persist a URL the user explicitly set via the Connect button — never
            // overwrite the canonical ServerUrl when no URL was passed.
            if (!string.IsNullOrWhiteSpace(serverUrl))
            {
                _config.ServerUrl = url;
            }

            // LastServerUrl records the URL actually used, including the configured fallback,
            // unlike ServerUrl above.
            _config.LastServerUrl = url;
            ConfigUtils.SaveConfig(_config);
        }

        return _hub.IsConnected;
    }

    /// <summary>
    /// Tear-down runs in a fixed order: drawing sync, caster sessions and mirror state are stopped
    /// while the hub is still connected, then membership is cleared and only then the hub is
    /// disconnected.
    /// </summary>
    public async Task Disconnect()
    {
        if (_drawingBridge.IsSyncEnabled)
        {
            await _drawingBridge.DisableSyncAsync();
        }

        foreach (var session in _casterSessions)
        {
            await session.StopSessionAsync();
        }

        await StopMirrorAsync();

        // Passes null rather than a room name, unlike LeaveRoom, which clears the membership of
        // one named room.
        _roomCoordinator.ClearMembership(null);
        await _hub.DisconnectAsync();

        // Cleared after the hub disconnect, so a room-based call made after this must join again
        // to get a room name and member id.
        CurrentJoinedRoomName = null;
        _ownMemberId = "";
    }

    /// <summary>
    /// Each of the three stops has its own try block so a failure in one still lets the others run;
    /// errors are logged and never rethrown to the caller.
    /// </summary>
    private async Task StopMirrorAsync()
    {
        // Drop all host/active-host flags now (disconnect / leave / sync off).
        _roleReconciler.Clear();
        // Once this is null, OnRoomRejoinedAsync skips the mirror restart and EnableMirrorReceive
        // returns early, until JoinRoom or EnableSync set a room name again.
        _mirrorStatus.CurrentRoomName = null;
        try
        {
            await _mirrorReceive.StopReceiving();
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "[ServerRpc] Mirror StopReceiving failed");
        }

        try
        {
            await _cameraReceive.StopReceiving();
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "[ServerRpc] Camera StopReceiving failed");
        }

        try
        {
            await _cameraSyncHost.SetBroadcastEnabledAsync(false);
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "[ServerRpc] Stopping camera broadcast failed");
        }
    }

    private void EnsureRejoinHandler()
    {
        // Exchange returns the previous value: the first caller sees 0 and attaches the handler,
        // every later caller sees 1 and returns.
        if (Interlocked.Exchange(ref _rejoinHandlerAttached, 1) == 1)
        {
            return;
        }

        _roomCoordinator.RoomRejoined += OnRoomRejoinedAsync;
    }

    /// <summary>
    /// Runs in two independent parts: if a tracker exists for the room its state, own member id,
    /// host claim and event subscription are refreshed; then mirror and camera receive restart only
    /// if mirroring was active for this same room.
    /// </summary>
    private async Task OnRoomRejoinedAsync(string roomName)
    {
        if (_roomStateTrackers.TryGetValue(roomName, out var tracker))
        {
            try
            {
                // GetRoomInfo throws a 503 RpcException when no client is present; the catch below
                // logs it and the resubscribe after the try still runs.
                var current = await GetRoomInfo(roomName);
                // Keeps the previously known member id when the refreshed room info carries none.
                if (!string.IsNullOrEmpty(current.OwnMemberId))
                {
                    _ownMemberId = current.OwnMemberId;
                }
                tracker.SetOwnMemberId(_ownMemberId);
                // Refreshing before the host claim gives subscribers the post-rejoin member list
                // first; the claim then uses the same fetched state to decide.
                tracker.RefreshState(roomName, current);
                // A rejoin that leaves the room with no active host reclaims it.
                await TryAutoClaimHostAsync(roomName, current);
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "[ServerRpc] Room state refresh after rejoin failed for {RoomName}", roomName);
            }

            // Push subscriptions were lost with the dead connection — rebind to the
            // new one so member/host changes resume.
            await tracker.ResubscribeAsync();
        }

        // Skips the restart when not receiving or when the mirror belongs to another room, e.g.
        // mirror room "a" and rejoined room "b".
        if (!_mirrorStatus.IsReceiving || _mirrorStatus.CurrentRoomName != roomName)
        {
            return;
        }

        Logger.Information("[ServerRpc] Room rejoined — re-subscribing mirror state for room {RoomName}", roomName);
        try
        {
            // Mirror and camera restarts are wrapped separately so a mirror failure does not
            // prevent the camera restart.
            await _mirrorReceive.StartReceiving(roomName);
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "[ServerRpc] Mirror re-subscribe after rejoin failed for room {RoomName}", roomName);
        }

        try
        {
            await _cameraReceive.StartReceiving(roomName);
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "[ServerRpc] Camera re-subscribe after rejoin failed for room {RoomName}", roomName);
        }
    }

    /// <summary>
    /// Joins through "room.join" and then, in order, stores the resolved name and member id,
    /// persists the join in config, records membership, attaches the rejoin handler, primes the
    /// room's tracker and tries to take host if the room has none.
    /// </summary>
    public async Task<RoomDto> JoinRoom(string roomName, string? password, string? clientName, bool isHost = false)
    {
        var rpcClient = _hub.RpcClient;
        if (rpcClient == null)
        {
            // Thrown before any state changes, so a call without a connection leaves config,
            // membership and trackers untouched.
            throw new RpcException(503, "Not connected to server");
        }

        // If clientName is null, use persisted display name
        var effectiveName = !string.IsNullOrEmpty(clientName) ? clientName : _config.MemberDisplayName;

        Logger.Debug("[RoomFlow] JoinRoom called: roomName={RoomName} clientName={ClientName} effectiveName={EffectiveName} isHost={IsHost}", roomName, clientName ?? "(null)", effectiveName ?? "(null)", isHost);

        // The returned session id is sent with the join and reused below as the member id when the
        // server reports none.
        var sessionId = _config.EnsureRoomSessionId();

        var args = new Join_Args
        {
            RoomName = roomName,
            Password = password,
            ClientName = effectiveName,
            IsHost = isHost,
            SessionId = sessionId
        };
        var bytes = _serializer.Serialize(args).ToArrayAndDispose();

        // The server may answer with a room name different from the one requested; every later
        // step uses result.RoomName, so trackers, config and membership are keyed by the server's
        // name.
        var result = await rpcClient.CallRawAsync<RoomDto>("room.join", bytes);
        var resolvedRoomName = result.RoomName;

        Logger.Debug("[RoomFlow] JoinRoom server response: resolvedName={ResolvedName} inputName={InputName} members={MemberCount}", resolvedRoomName, roomName, result.Members?.Count ?? 0);
        // A null member list is logged as empty rather than failing the join.
        foreach (RoomMemberDto m in result.Members ?? new List<RoomMemberDto>())
        {
            Logger.Debug("[RoomFlow]   member: id={MemberId} clientId={ClientId} name={ClientName}", m.MemberId, m.ClientId, m.ClientName);
        }

        CurrentJoinedRoomName = resolvedRoomName;
        // Fall back to our session id when the server does not report our member id.
        _ownMemberId = string.IsNullOrEmpty(result.OwnMemberId) ? sessionId : result.OwnMemberId;
        _mirrorStatus.CurrentRoomName = resolvedRoomName;

        _config.LastRoomName = resolvedRoomName;
        // The password is stored exactly as given, including null, so a later rejoin or reconnect
        // uses the same value.
        _config.LastRoomPassword = password;
        // An empty effective name does not erase a stored display name.
        if (!string.IsNullOrEmpty(effectiveName))
        {
            _config.MemberDisplayName = effectiveName;
        }
        ConfigUtils.SaveConfig(_config);

        // Record membership BEFORE subscribing to events — otherwise a rejoin triggered by
        // a connection drop racing the subscribe would find no membership.
        _roomCoordinator.RecordMembership(resolvedRoomName, password, effectiveName, isHost);

        // Attached only after membership is recorded and before the tracker is created, so any
        // rejoin from here on finds both the membership and, once primed, the tracker.
        EnsureRejoinHandler();

        // Refresh any existing tracker's state (preserving the subscriber list so push resumes
        // automatically) or create a new one with an empty channel list.
        var tracker = _roomStateTrackers.GetOrAdd(resolvedRoomName, _ => new RoomStateTracker(_hub, _roleReconciler));
        Logger.Debug("[RoomFlow] Tracker get-or-create for room={RoomName}, trackerHash={Hash}", resolvedRoomName, tracker.GetHashCode());
        // Set before RefreshState so the role reconcile run inside Publish sees this client's id;
        // RefreshState overrides it again if the result carries its own OwnMemberId.
        tracker.SetOwnMemberId(_ownMemberId);
        // Publishes the join result to all subscribers and starts the room event subscription on
        // the current connection if none is bound to it.
        tracker.RefreshState(resolvedRoomName, result);

        // Claim host when the room has no active host.
        await TryAutoClaimHostAsync(resolvedRoomName, result);

        Logger.Debug("[RoomFlow] JoinRoom complete for resolvedName={ResolvedName}", resolvedRoomName);

        return result;
    }

    /// <summary>
    /// Asks the server to grant host when the room has no active host; failures are logged.
    /// </summary>
    private async Task TryAutoClaimHostAsync(string roomName, RoomDto room)
    {
        // Members being null makes Any yield null, which is not true, so a room with no member
        // list is treated as hostless. Example: members [A, B] with B active host returns; members
        // [] or null goes on to claim.
        if (room.Members?.Any(m => m.IsActiveHost) == true)
        {
            return;
        }

        try
        {
            // Any ClaimHost failure, including a missing connection or a receive stop error, is
            // logged and swallowed so JoinRoom still returns the room.
            await ClaimHost(roomName);
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "[ServerRpc] Auto host claim failed for room {RoomName}", roomName);
        }
    }

    /// <summary>
    /// Only sends "room.set_name"; no local tracker or config state is changed here.
    /// </summary>
    public async Task SetClientName(string roomName, string clientName)
    {
        Logger.Debug("[RoomFlow] SetClientName called: room={RoomName} name={ClientName}", roomName, clientName);

        var rpcClient = _hub.RpcClient;
        if (rpcClient == null)
        {
            throw new RpcException(503, "Not connected to server");
        }

        var args = new SetClientName_Args
        {
            RoomName = roomName,
            ClientName = clientName
        };
        var bytes = _serializer.Serialize(args).ToArrayAndDispose();
        await rpcClient.CallRawAsync("room.set_name", bytes);

        Logger.Debug("[RoomFlow] SetClientName server call completed for room={RoomName}", roomName);
    }

    /// <summary>
    /// Sends the state string as given with "room.set_state"; local state is not touched and the
    /// success log is written only if the call did not throw.
    /// </summary>
    public async Task SetMemberState(string roomName, string state)
    {
        Logger.Information("[ServerRpc] SetMemberState: room={RoomName} state={State}", roomName, state);

        var rpcClient = _hub.RpcClient;
        if (rpcClient == null)
        {
            throw new RpcException(503, "Not connected to server");
        }

        var args = new SetMemberState_Args { RoomName = roomName, State = state };
        var bytes = _serializer.Serialize(args).ToArrayAndDispose();

        await rpcClient.CallRawAsync("room.set_state", bytes);
        Logger.Information("[ServerRpc] SetMemberState: sent room.set_state for room {RoomName} state {State} — SUCCESS", roomName, state);
    }

    /// <summary>
    /// Drawing sync and caster sessions stop only when they belong to this room, while
    /// StopMirrorAsync runs whatever room it was for. The server is told only when a client exists,
    /// but local state and config are cleared either way.
    /// </summary>
    public async Task LeaveRoom(string roomName)
    {
        Logger.Debug("[RoomFlow] LeaveRoom called: room={RoomName}", roomName);

        if (_drawingBridge.IsSyncEnabled && _drawingBridge.CurrentRoomName == roomName)
        {
            await _drawingBridge.DisableSyncAsync();
        }

        foreach (var session in _casterSessions)
        {
            if (session.CurrentRoomName == roomName)
            {
                await session.StopSessionAsync();
            }
        }

        await StopMirrorAsync();

        var rpcClient = _hub.RpcClient;
        if (rpcClient != null)
        {
            // The room name is passed directly to CallAsync rather than through a serialized args
            // object as the other room calls do.
            await rpcClient.CallAsync("room.leave", roomName);
        }

        // Leaving some other room keeps the joined room name and member id.
        if (CurrentJoinedRoomName == roomName)
        {
            CurrentJoinedRoomName = null;
            _ownMemberId = "";
        }

        _roomCoordinator.ClearMembership(roomName);

        // The saved last room is cleared for any room left, even when it named a different room.
        _config.LastRoomName = null;
        _config.LastRoomPassword = null;
        ConfigUtils.SaveConfig(_config);
    }

    public async Task<RoomListDto> ListRooms(string? roomType)
    {
        var rpcClient = _hub.RpcClient;
        if (rpcClient == null)
        {
            throw new RpcException(503, "Not connected to server");
        }

        // An empty type is sent as null, and a null reply becomes an empty RoomListDto so callers
        // get no null result.
        var args = new ListRooms_Args { RoomType = string.IsNullOrEmpty(roomType) ? null : roomType };
        var bytes = _serializer.Serialize(args).ToArrayAndDispose();
        var result = await rpcClient.CallRawAsync<RoomListDto>("room.list", bytes);
        return result ?? new RoomListDto();
    }

    /// <summary>
    /// Only creates the room on the server; nothing is joined, tracked or saved, so a JoinRoom call
    /// is still needed afterwards.
    /// </summary>
    public async Task<RoomDto> CreateRoom(string? roomType, string roomName, string? password)
    {
        var rpcClient = _hub.RpcClient;
        if (rpcClient == null)
        {
            throw new RpcException(503, "Not connected to server");
        }

        var args = new CreateRoom_Args
        {
            RoomType = roomType,
            RoomName = roomName,
            Password = password
        };
        var bytes = _serializer.Serialize(args).ToArrayAndDispose();
        return await rpcClient.CallRawAsync<RoomDto>("room.create", bytes);
    }

    /// <summary>
    /// Also used by OnRoomRejoinedAsync to fetch a fresh room state after a reconnect.
    /// </summary>
    public async Task<RoomDto> GetRoomInfo(string roomName)
    {
        var rpcClient = _hub.RpcClient;
        if (rpcClient == null)
        {
            throw new RpcException(503, "Not connected to server");
        }

        var args = new GetRoomInfo_Args { RoomName = roomName };
        var bytes = _serializer.Serialize(args).ToArrayAndDispose();
        return await rpcClient.CallRawAsync<RoomDto>("room.get_info", bytes);
    }

    public async Task<bool> EnableSync(string roomName)
    {
        var hasBound = await _drawingBridge.EnableSyncAsync(roomName);
        // The mirror room name is set whatever EnableSyncAsync returned, so a false result still
        // lets EnableMirrorReceive use this room.
        _mirrorStatus.CurrentRoomName = roomName;

        return hasBound;
    }

    public async Task DisableSync()
    {
        await _drawingBridge.DisableSyncAsync();
        // Disabling sync also drops host flags and stops mirror, camera receive and camera
        // broadcast through StopMirrorAsync.
        await StopMirrorAsync();
    }

    public Task<MirrorStatusDto> GetMirrorStatus()
    {
        // -1 means no mirror update has been recorded (timestamp 0); otherwise the age is the
        // millisecond gap to now, e.g. last update 1000 and now 1250 gives 250.
        double lastSyncAge = -1;
        if (_mirrorStatus.LastUpdateUtc > 0)
        {
            var now = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // The values are unsigned, so a stored timestamp ahead of the local clock would wrap
            // around on subtraction; such cases are reported as 0 instead.
            lastSyncAge = now >= _mirrorStatus.LastUpdateUtc ? now - _mirrorStatus.LastUpdateUtc : 0;
        }

        // HasGameTime and Paused are reported only when the host is in game and LastGameState
        // equals 2; for any other state both are false even if a game time is held.
        var gameFrozen = _mirrorStatus.IsHostInGame && _mirrorStatus.LastGameState == 2;
        double cameraLastSyncAge = -1;
        if (_mirrorStatus.CameraLastUpdateUtc > 0)
        {
            var now = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            cameraLastSyncAge = now >= _mirrorStatus.CameraLastUpdateUtc ? now - _mirrorStatus.CameraLastUpdateUtc : 0;
        }

        // LatencyMs maps a missing value to -1, and Paused treats a playback speed at or below
        // 0.001 as stopped, so tiny float speeds still count as paused.
        return Task.FromResult(new MirrorStatusDto
        {
            IsHosting = _mirrorStatus.IsHosting,
            IsReceiving = _mirrorStatus.IsReceiving,
            CurrentRoomName = _mirrorStatus.CurrentRoomName,
            HasGameTime = gameFrozen && _mirrorStatus.LastGameTime != null,
            GameTime = _mirrorStatus.LastGameTime.GetValueOrDefault(),
            PlaybackSpeed = _mirrorStatus.LastPlaybackSpeed,
            GameState = _mirrorStatus.LastGameState,
            Paused = gameFrozen && _mirrorStatus.LastPlaybackSpeed <= 0.001f,
            LastSyncAgeMs = lastSyncAge,
            LatencyMs = _mirrorStatus.LatencyMs ?? -1,
            BroadcastCamera = _mirrorStatus.BroadcastCamera,
            CameraFollowing = _mirrorStatus.CameraFollowEnabled,
            CameraLastUpdateAgeMs = cameraLastSyncAge,
            CameraFollowRequested = _mirrorStatus.CameraFollowRequested,
            HostCameraBroadcast = _mirrorStatus.HostCameraBroadcast
        });
    }

    public async Task SetBroadcastCamera(bool enabled)
    {
        // Unlike the stop in StopMirrorAsync, errors here are not caught and reach the caller.
        await _cameraSyncHost.SetBroadcastEnabledAsync(enabled);
        Logger.Information("[ServerRpc] Broadcast camera {State}", enabled ? "enabled" : "disabled");
    }

    public async Task SetCameraFollow(bool enabled)
    {
        try
        {
            // Failures are only logged, so the caller cannot tell whether following changed.
            await _cameraReceive.SetFollowEnabled(enabled);
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "[ServerRpc] SetCameraFollow({Enabled}) failed", enabled);
        }
    }

    public async Task EnableMirrorReceive()
    {
        // Uses the room set by JoinRoom or EnableSync; after StopMirrorAsync cleared it, this logs
        // and returns without starting anything.
        var roomName = _mirrorStatus.CurrentRoomName;
        if (string.IsNullOrEmpty(roomName))
        {
            Logger.Warning("[ServerRpc] EnableMirrorReceive: no current room");
            return;
        }

        // A hosting client is the mirror source, so receiving its own room is refused and only
        // logged.
        if (_mirrorStatus.IsHosting)
        {
            Logger.Warning("[ServerRpc] EnableMirrorReceive ignored: currently hosting room {RoomName}", roomName);
            return;
        }

        try
        {
            await _mirrorReceive.StartReceiving(roomName);
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "[ServerRpc] EnableMirrorReceive failed for room {RoomName}", roomName);
        }

        try
        {
            await _cameraReceive.StartReceiving(roomName);
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "[ServerRpc] EnableCameraReceive failed for room {RoomName}", roomName);
        }

        // Attached here too so that a later rejoin restarts the receive started just above even if
        // no JoinRoom call ran in this session.
        EnsureRejoinHandler();
    }

    /// <summary>
    /// Stops receiving but, unlike StopMirrorAsync, keeps the mirror room name and host flags, so
    /// EnableMirrorReceive can restart for the same room.
    /// </summary>
    public async Task DisableMirrorReceive()
    {
        try
        {
            await _mirrorReceive.StopReceiving();
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "[ServerRpc] DisableMirrorReceive failed");
        }

        try
        {
            await _cameraReceive.StopReceiving();
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "[ServerRpc] DisableCameraReceive failed");
        }
    }

    public Task UpdateConfig(string? serverUrl, bool autoConnect)
    {
        // Only a null or empty URL leaves the stored ServerUrl unchanged; AutoConnect is always
        // overwritten and both are saved together.
        if (!string.IsNullOrEmpty(serverUrl))
        {
            _config.ServerUrl = serverUrl;
        }

        _config.AutoConnect = autoConnect;
        ConfigUtils.SaveConfig(_config);

        return Task.CompletedTask;
    }

    public Task UpdateMemberDisplayName(string? displayName)
    {
        // Blank or whitespace input clears the stored name to null; anything else is saved
        // trimmed, e.g. " Ann " becomes "Ann".
        _config.MemberDisplayName = string.IsNullOrWhiteSpace(displayName) ? null : displayName.Trim();
        ConfigUtils.SaveConfig(_config);
        return Task.CompletedTask;
    }

    public async Task ClaimHost(string roomName)
    {
        var rpcClient = _hub.RpcClient;
        if (rpcClient == null)
        {
            throw new RpcException(503, "Not connected to server");
        }

        var args = new MiviDex.Rpc.Contracts.Generated.ClaimHost_Args { RoomName = roomName };
        var bytes = _serializer.Serialize(args).ToArrayAndDispose();
        // Sent before any local change, so a rejected claim throws and leaves mirror state
        // untouched.
        await rpcClient.CallRawAsync("room.claim_host", bytes);

        // We have (or are taking) host — drop any mirror receive: we are the source
        // of truth now.
        _mirrorStatus.MemberId = _ownMemberId;
        // These stops are not wrapped, so an error here reaches the caller; TryAutoClaimHostAsync
        // logs it like a failed claim.
        await _mirrorReceive.StopReceiving();
        await _cameraReceive.StopReceiving();

        Logger.Information("[ServerRpc] ClaimHost: requested host in room {RoomName}", roomName);
    }

    public async Task ReleaseHost(string roomName)
    {
        var rpcClient = _hub.RpcClient;
        if (rpcClient == null)
        {
            throw new RpcException(503, "Not connected to server");
        }

        var args = new MiviDex.Rpc.Contracts.Generated.ReleaseHost_Args { RoomName = roomName };
        var bytes = _serializer.Serialize(args).ToArrayAndDispose();
        // As in ClaimHost, local host state is changed only after the server accepted the release.
        await rpcClient.CallRawAsync("room.release_host", bytes);

        // We no longer hold host — clear hosting state and stop the camera broadcast.
        _mirrorStatus.IsHosting = false;
        _mirrorStatus.ActiveRoomNameForHost = null;
        _mirrorStatus.ClearGameTime();

        try
        {
            // Wrapped so a broadcast stop failure does not turn a completed release into an error
            // for the caller.
            await _cameraSyncHost.SetBroadcastEnabledAsync(false);
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "[ServerRpc] Stopping camera broadcast on host release failed");
        }

        Logger.Information("[ServerRpc] ReleaseHost: released host in room {RoomName}", roomName);
    }

    /// <summary>
    /// Returns one JSON object holding baseUrl, hasKey, a property per endpoint that answered
    /// successfully, and an errors array. Endpoints are fetched one after another and a failure for
    /// one is recorded as an error while the loop continues.
    /// </summary>
    public async Task<string> GetServerDebug()
    {
        var baseUrl = DeriveHttpBaseUrl(_config.ServerUrl);
        var hasKey = !string.IsNullOrEmpty(_config.DebugApiKey);
        var result = new JsonObject { ["baseUrl"] = baseUrl, ["hasKey"] = hasKey };
        var errors = new JsonArray();

        // Without a base URL no request is made; the result holds only baseUrl, hasKey and this
        // single error.
        if (string.IsNullOrEmpty(baseUrl))
        {
            errors.Add($"Could not derive an HTTP base URL from server URL '{_config.ServerUrl}'.");
            result["errors"] = errors;
            return result.ToJsonString();
        }

        foreach (var (key, path) in DebugReadEndpoints)
        {
            try
            {
                using var req = new HttpRequestMessage(HttpMethod.Get, baseUrl + path);
                if (hasKey)
                {
                    // A bearer header is added only when a debug key is configured; without it the
                    // requests go out unauthenticated.
                    req.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _config.DebugApiKey);
                }

                using var resp = await DebugHttp.SendAsync(req);
                var body = await resp.Content.ReadAsStringAsync();
                if (!resp.IsSuccessStatusCode)
                {
                    // A non-success status is recorded as e.g. "/debug/stats → HTTP 401", and its
                    // body is not stored.
                    errors.Add($"{path} → HTTP {(int)resp.StatusCode}");
                    continue;
                }
                // Bodies that are not valid JSON are kept as a JSON string so the raw text still
                // appears under the endpoint's key.
                result[key] = TryParseJson(body);
            }
            catch (Exception ex)
            {
                // Network errors and timeouts from DebugHttp land here and become error entries
                // instead of failing the whole call.
                errors.Add($"{path} → {ex.Message}");
            }
        }

        result["errors"] = errors;
        return result.ToJsonString();
    }

    public Task SetServerDebugKey(string? apiKey)
    {
        // Blank input removes the key (null); anything else is stored trimmed.
        _config.DebugApiKey = string.IsNullOrWhiteSpace(apiKey) ? null : apiKey.Trim();
        ConfigUtils.SaveConfig(_config);
        return Task.CompletedTask;
    }

    public async Task ClearServerLogs()
    {
        // A URL that cannot be parsed becomes a bad-request RpcException before any request is
        // sent.
        var baseUrl = DeriveHttpBaseUrl(_config.ServerUrl) ?? throw RpcException.BadRequest("Could not derive the Broadcast Server URL");
        using var req = new HttpRequestMessage(HttpMethod.Delete, baseUrl + "/debug/logs");
        if (!string.IsNullOrEmpty(_config.DebugApiKey))
        {
            req.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _config.DebugApiKey);
        }

        using var resp = await DebugHttp.SendAsync(req);
        if (!resp.IsSuccessStatusCode)
        {
            // The server's HTTP status is reused as the RpcException code, e.g. a 403 reply throws
            // code 403.
            throw new RpcException((int)resp.StatusCode, $"Server rejected log clear (HTTP {(int)resp.StatusCode})");
        }
    }

    private static JsonNode? TryParseJson(string json)
    {
        try
        {
            // Invalid JSON falls back to wrapping the raw text as a JSON string value rather than
            // throwing.
            return JsonNode.Parse(json);
        }
        catch
        {
            return JsonValue.Create(json);
        }
    }

    /// <summary>
    /// Derives the Broadcast Server's HTTP base URL from its WS/RPC URL — the debug REST surface
    /// (<c>/debug/*</c>) lives on the same host, on <c>wss→https</c> (<c>ws→http</c>)
    /// with any path stripped.
    /// </summary>
    internal static string? DeriveHttpBaseUrl(string? serverUrl)
    {
        if (!Uri.TryCreate(serverUrl, UriKind.Absolute, out var uri))
        {
            return null;
        }

        // Only wss and https map to https; every other scheme, including ws and http, maps to
        // http.
        var secure = uri.Scheme is "wss" or "https";
        var scheme = secure ? "https" : "http";
        // The port is kept only when it differs from the scheme's default, and any path, query or
        // fragment is dropped.
        var port = uri.IsDefaultPort ? "" : $":{uri.Port}";
        return $"{scheme}://{uri.Host}{port}";
    }

    public RpcSubscription<RoomDto> SubscribeRoomState(string roomName)
    {
        Logger.Debug("[RoomFlow] SubscribeRoomState called for room={RoomName}", roomName);

        // May create a tracker for a room that was never joined; it stays empty and sends nothing
        // until RefreshState is called for it.
        var tracker = _roomStateTrackers.GetOrAdd(roomName, _ => new RoomStateTracker(_hub, _roleReconciler));
        // The isNew value only reflects that no event subscription has been started yet, since
        // _started is 0 both for a fresh tracker and after a failed subscribe.
        Logger.Debug("[RoomFlow] SubscribeRoomState tracker for room={RoomName}, trackerHash={Hash}, isNew={IsNew}", roomName, tracker.GetHashCode(), tracker._started == 0);

        var subId = Guid.NewGuid();
        // The channel is registered now, when the subscription object is created, not when the
        // stream is first enumerated, so states published in between are buffered.
        var channel = tracker.AddSubscriber(subId);
        Logger.Debug("[RoomFlow] SubscribeRoomState added subscriber {SubId} for room={RoomName}, membersInState={Count}", subId, roomName, tracker._currentState.Members.Count);

        // The subscription name is derived from the room name, e.g. room "alpha" gives
        // "room.alpha.state".
        return RpcSubscription<RoomDto>.Create($"room.{roomName}.state", () => ChannelToAsyncEnumerable(channel, roomName, subId));
    }

    public async Task RefreshRoomStateAsync(string roomName, RoomDto currentState)
    {
        // Rooms without a tracker are ignored, so this never creates one.
        if (_roomStateTrackers.TryGetValue(roomName, out var tracker))
        {
            tracker.RefreshState(roomName, currentState);
        }
    }

    private async IAsyncEnumerable<RoomDto> ChannelToAsyncEnumerable(Channel<RoomDto> channel, string roomName, Guid subId, [EnumeratorCancellation] CancellationToken ct = default)
    {
        try
        {
            // The tracker never completes the channel writer in this class, so the loop ends
            // through cancellation or the consumer disposing the enumerator.
            await foreach (var state in channel.Reader.ReadAllAsync(ct))
            {
                yield return state;
            }
        }
        finally
        {
            // Runs on every exit path, removing the channel so later publishes stop writing to it.
            if (_roomStateTrackers.TryGetValue(roomName, out var tracker))
            {
                tracker.RemoveSubscriber(subId);
            }
        }
    }

    /// <summary>
    /// One shared client for all debug calls; the 10-second timeout raises an exception that
    /// GetServerDebug records per endpoint and ClearServerLogs passes to its caller.
    /// </summary>
    private static readonly HttpClient DebugHttp = new() { Timeout = TimeSpan.FromSeconds(10) };

    /// <summary>
    /// The Broadcast Server's debug reads, in console order, fetched on demand.
    /// </summary>
    private static readonly (string Key, string Path)[] DebugReadEndpoints =
    {
        ("health", "/debug/health"),
        ("config", "/debug/config"),
        ("stats", "/debug/stats"),
        ("rooms", "/debug/rooms"),
        ("dbRooms", "/debug/rooms/db/all"),
        ("connections", "/debug/connections"),
        ("logs", "/debug/logs")
    };

    /// <summary>
    /// Holds the latest state for a specific room and pushes updates to all connected
    /// room-subscription channel subscribers, with no polling. It merges server-pushed
    /// room events into the state locally. Per-room revisions detect missed deltas, and a
    /// gap or subscription error resyncs once via <c>room.get_info</c>.
    /// </summary>
    private class RoomStateTracker
    {
        private readonly HubConnectionService _hub;
        private readonly RoomRoleReconciler _roleReconciler;
        /// <summary>
        /// Subscriber id mapped to its own channel; Publish writes every state to each entry.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Channel<RoomDto>> _subscribers = new();
        /// <summary>
        /// Serializes writes to the state, revision, room name and member id between RefreshState,
        /// AddSubscriber and event handling.
        /// </summary>
        private readonly object _stateLock = new();

        /// <summary>
        /// The live event subscription, swapped out atomically when detaching so only one caller
        /// disposes it.
        /// </summary>
        private RpcClientSubscription<RoomEventDto>? _broadcastSubscription;
        /// <summary>
        /// The client the current subscription was made on, compared by reference to detect a
        /// reconnect.
        /// </summary>
        private RpcClient? _lastClient;
        private string? _roomName;
        private string _ownMemberId = "";
        /// <summary>
        /// Last applied revision; 0 means unknown, which turns the gap check off until a revisioned
        /// state arrives.
        /// </summary>
        private ulong _revision;
        /// <summary>
        /// 0 or 1 flag so only one resync request runs at a time.
        /// </summary>
        private int _resyncInFlight;

        // Internal access for diagnostic purposes.
        internal RoomDto _currentState;
        /// <summary>
        /// Set to 1 when a subscription attempt starts and reset to 0 if it fails, so the next
        /// RefreshState tries again.
        /// </summary>
        internal int _started;

        public RoomStateTracker(HubConnectionService hub, RoomRoleReconciler roleReconciler)
        {
            _hub = hub;
            _roleReconciler = roleReconciler;
            // Starts with an empty state, so AddSubscriber sends no snapshot until RefreshState or
            // an event supplies members.
            _currentState = new RoomDto();
        }

        public void SetOwnMemberId(string ownMemberId)
        {
            // Empty input is ignored so a known id is never erased.
            if (!string.IsNullOrEmpty(ownMemberId))
            {
                _ownMemberId = ownMemberId;
            }
        }

        /// <summary>
        /// Adds a new subscriber and yields the last known state to it immediately.
        /// </summary>
        public Channel<RoomDto> AddSubscriber(Guid subId)
        {
            // Holds 64 states and drops the oldest when full, so a slow reader never blocks
            // Publish; since each item is a whole room state, the newest still arrives.
            var channel = Channel.CreateBounded<RoomDto>(new BoundedChannelOptions(64) { FullMode = BoundedChannelFullMode.DropOldest });
            _subscribers[subId] = channel;

            // Yield immediately snapshot if we have state
            lock (_stateLock)
            {
                // A room with no members, or a tracker never primed, sends no initial snapshot.
                if (_currentState.Members.Count > 0)
                {
                    channel.Writer.TryWrite(_currentState);
                }
            }

            return channel;
        }

        /// <summary>
        /// Removes a subscriber from state notifications.
        /// </summary>
        public void RemoveSubscriber(Guid subId)
        {
            _subscribers.TryRemove(subId, out _);
        }

        /// <summary>
        /// Updates the current state and yields to everyone.
        /// </summary>
        public void RefreshState(string roomName, RoomDto state)
        {
            lock (_stateLock)
            {
                // A full refresh replaces the room name, state and revision baseline together, so
                // the next delta is checked against the server's latest revision.
                _roomName = roomName;
                _currentState = state;
                _revision = state.Revision;
                if (!string.IsNullOrEmpty(state.OwnMemberId))
                {
                    _ownMemberId = state.OwnMemberId;
                }
            }

            Logger.Debug("[RoomFlow] Tracker RefreshState: room={RoomName} memberCount={Count} revision={Revision}", roomName, state.Members?.Count ?? 0, state.Revision);

            // Published outside the lock; the subscription is ensured afterwards so events apply
            // on top of this primed state.
            Publish(roomName, state);
            EnsureBroadcastSubscription(roomName);
        }

        /// <summary>
        /// Subscribes (once per connection) to the Broadcast Server's room event broadcast.
        /// The state is primed in <see cref="RefreshState"/> BEFORE this call.
        /// </summary>
        private void EnsureBroadcastSubscription(string roomName)
        {
            // Without a client nothing is subscribed and _started stays as it was, so a later
            // RefreshState retries.
            var client = _hub.RpcClient;
            if (client == null)
            {
                Logger.Warning("[RoomFlow] Tracker has NO RpcClient — cannot subscribe to room events!");
                return;
            }

            // Already subscribed on this exact connection? Nothing to do. (On reconnect
            // _hub.RpcClient is a NEW instance, so the new connection gets its own subscription.)
            if (_started == 1 && ReferenceEquals(_lastClient, client))
            {
                return;
            }

            _lastClient = client;
            _roomName = roomName;
            // Marked started before the asynchronous subscribe completes, so repeated refreshes on
            // the same client do not start duplicate attempts.
            _started = 1;

            // Not awaited; SubscribeToBroadcastAsync catches its own exceptions and resets
            // _started on failure.
            _ = SubscribeToBroadcastAsync(roomName);
        }

        /// <summary>
        /// Rebinds the room-event subscription to the CURRENT connection — called after a
        /// reconnect + rejoin, since subscriptions die with the old connection.
        /// </summary>
        public Task ResubscribeAsync()
        {
            // Does nothing for a tracker that was never refreshed; otherwise it subscribes again
            // without the _started and _lastClient check used by EnsureBroadcastSubscription.
            var roomName = _roomName;
            return roomName == null ? Task.CompletedTask : SubscribeToBroadcastAsync(roomName);
        }

        private async Task SubscribeToBroadcastAsync(string roomName)
        {
            try
            {
                var client = _hub.RpcClient;
                if (client == null)
                {
                    return;
                }

                // Replace any subscription bound to an older (dead) connection.
                await DetachBroadcastSubscriptionAsync();

                // Subscribes by room name; events then flow into OnBroadcastEvent and errors into
                // a resync.
                var sub = await client.SubscribeAsync<RoomEventDto>("room.subscribe_events", roomName);
                _broadcastSubscription = sub;

                sub.EventReceived += OnBroadcastEvent;
                // A subscription error triggers a state resync through "room.get_info", not a new
                // subscription.
                sub.Error += _ => RequestResync("subscription error");

                Logger.Debug("[RoomFlow] Tracker subscribed to Broadcast Server events for {RoomName}", roomName);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "[RoomFlow] Tracker FAILED to subscribe to Broadcast Server for {RoomName}", roomName);
                // Allow a later RefreshState to retry the subscription.
                Interlocked.Exchange(ref _started, 0);
            }
        }

        private async Task DetachBroadcastSubscriptionAsync()
        {
            // Taking the field and nulling it in one step means concurrent detaches dispose a
            // given subscription only once.
            var sub = Interlocked.Exchange(ref _broadcastSubscription, null);
            if (sub == null)
            {
                return;
            }

            // The handler is removed before disposal so no further events are applied; disposal
            // errors are ignored.
            sub.EventReceived -= OnBroadcastEvent;
            try
            {
                await sub.DisposeAsync();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Decides under the lock what the new state is, then publishes outside it. Room-closed and
        /// room-snapshot events are taken at any revision; other events must pass the revision
        /// check and be understood by ApplyDeltaLocked, or nothing is published.
        /// </summary>
        private void OnBroadcastEvent(RoomEventDto evt)
        {
            string? roomName;
            RoomDto state;

            lock (_stateLock)
            {
                if (evt.EventType == "room-closed")
                {
                    // A closed room keeps its other fields but loses all members, and subscribers
                    // see the empty list.
                    _currentState.Members = new List<RoomMemberDto>();
                    _revision = evt.Revision;
                    roomName = _roomName;
                    state = _currentState;
                }
                else if (evt.EventType == "room-snapshot")
                {
                    // A snapshot replaces the member list wholesale and adopts its revision even
                    // if lower than the current one.
                    _currentState.Members = evt.Members?.ToList() ?? new List<RoomMemberDto>();
                    _revision = evt.Revision;
                    roomName = _roomName;
                    state = _currentState;
                }
                else if (evt.Revision != 0 && _revision != 0 && evt.Revision != _revision + 1)
                {
                    // Newer-than-expected revisions are a missed/reordered delta;
                    // equal-or-lower revisions are dropped.
                    if (evt.Revision > _revision)
                    {
                        Logger.Warning("[RoomFlow] Tracker revision gap in {RoomName}: have {Have}, got {Got} — resyncing", _roomName, _revision, evt.Revision);
                        // Called under the lock but only starts a background task, which takes the
                        // lock later through RefreshState.
                        RequestResync("revision gap");
                    }
                    return;
                }
                else if (ApplyDeltaLocked(evt))
                {
                    // A delta with revision 0 is applied but leaves the baseline where it was.
                    if (evt.Revision != 0)
                    {
                        _revision = evt.Revision;
                    }

                    roomName = _roomName;
                    state = _currentState;
                }
                else
                {
                    // Events ApplyDeltaLocked cannot interpret change nothing and are not
                    // published.
                    return;
                }
            }

            Publish(roomName, state);
        }

        /// <summary>
        /// Applies a per-action delta to <see cref="_currentState"/>. Returns false for events
        /// this can't interpret, which are dropped.
        /// </summary>
        private bool ApplyDeltaLocked(RoomEventDto evt)
        {
            // The list is copied and reassigned at the end, while matching member objects are
            // updated in place.
            var members = _currentState.Members.ToList();

            // Recomputes IsActiveHost on every member. A null Member clears active host for all;
            // otherwise the named member also gets IsHost, or is added if unknown. Example: A
            // active, B not; host-changed for B leaves A inactive and B active host.
            if (evt.EventType == "host-changed")
            {
                foreach (var m in members)
                {
                    m.IsActiveHost = evt.Member != null && m.MemberId == evt.Member.MemberId;
                }

                if (evt.Member != null)
                {
                    var existing = members.FirstOrDefault(m => m.MemberId == evt.Member.MemberId);
                    if (existing != null)
                    {
                        existing.IsHost = true;
                    }
                    else
                    {
                        members.Add(evt.Member);
                    }
                }

                _currentState.Members = members;
                return true;
            }

            // Every other event type needs a member; one without it is rejected.
            if (evt.Member == null)
            {
                return false;
            }

            var member = evt.Member;
            var target = members.FirstOrDefault(m => m.MemberId == member.MemberId);

            switch (evt.EventType)
            {
                case "member-joined":
                    // Joining is an upsert: an unknown id is added, a known one has its fields
                    // overwritten.
                    if (target == null)
                    {
                        members.Add(member);
                    }
                    else
                    {
                        Merge(target, member);
                    }
                    break;
                case "member-left":
                    // Removes every entry with that id; an unknown id changes nothing but still
                    // returns true, so subscribers get a publish.
                    members.RemoveAll(m => m.MemberId == member.MemberId);
                    break;
                case "member-renamed":
                case "member-state-changed":
                case "member-presence-changed":
                case "member-camera-changed":
                    // A change for a member not yet in the list adds it, so a missed join is
                    // repaired by the next change event.
                    if (target != null)
                    {
                        Merge(target, member);
                    }
                    else
                    {
                        members.Add(member);
                    }
                    break;
                // Unknown event types return false and are not published.
                default:
                    return false;
            }

            _currentState.Members = members;
            return true;
        }

        /// <summary>
        /// Copies every field except MemberId, which stays as the lookup key.
        /// </summary>
        private static void Merge(RoomMemberDto target, RoomMemberDto source)
        {
            target.ClientId = source.ClientId;
            target.ClientType = source.ClientType;
            target.ClientName = source.ClientName;
            target.State = source.State;
            target.IsHost = source.IsHost;
            target.IsActiveHost = source.IsActiveHost;
            target.Presence = source.Presence;
            target.CameraBroadcast = source.CameraBroadcast;
        }

        private void RequestResync(string reason)
        {
            // Requests made while a resync is running are dropped, not queued.
            if (Interlocked.Exchange(ref _resyncInFlight, 1) == 1)
            {
                return;
            }

            _ = Task.Run(async () =>
            {
                try
                {
                    // Room name and client are read when the task runs, so a reconnect in between
                    // uses the newer client.
                    var roomName = _roomName;
                    var client = _hub.RpcClient;
                    if (roomName == null || client == null)
                    {
                        return;
                    }

                    var args = new GetRoomInfo_Args { RoomName = roomName };
                    var bytes = new HybridRpcSerializerProvider().Serialize(args).ToArrayAndDispose();
                    var fresh = await client.CallRawAsync<RoomDto>("room.get_info", bytes);
                    // Goes through RefreshState, so the fresh state resets the revision baseline,
                    // is published and may start a subscription if none is bound to this client.
                    RefreshState(roomName, fresh);
                    Logger.Information("[RoomFlow] Tracker resynced {RoomName} to revision {Revision} ({Reason})", roomName, fresh.Revision, reason);
                }
                catch (Exception ex)
                {
                    Logger.Warning(ex, "[RoomFlow] Tracker resync failed ({Reason})", reason);
                }
                finally
                {
                    // Cleared in finally so a failed resync lets the next gap or error request
                    // another.
                    Interlocked.Exchange(ref _resyncInFlight, 0);
                }
            });
        }

        private void Publish(string? roomName, RoomDto state)
        {
            if (roomName != null)
            {
                // Roles are reconciled before subscribers are written to, and only when a room
                // name is known; the member list is passed as an array copy.
                _roleReconciler.Apply(roomName, _ownMemberId, state.Members.ToArray());
            }

            foreach (var kvp in _subscribers)
            {
                // TryWrite on a drop-oldest channel does not block; states go out as the same
                // object the tracker holds.
                kvp.Value.Writer.TryWrite(state);
            }
        }
    }
}
