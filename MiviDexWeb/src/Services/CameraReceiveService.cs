using Microsoft.Extensions.Logging;
using MiviDex.Common.Auth.Config;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Rpc.Contracts;
using Farsight;

namespace MiviDex.Web.Services;

/// <summary>
/// Receives camera sync state from the room host and feeds it to the game.
/// </summary>
public class CameraReceiveService : FeatureGatedHostedService, ICameraReceiveService
{
    private const ushort SupportedSchemaVersion = 1;

    private readonly ILogger<CameraReceiveService> _logger;
    private readonly HubConnectionService _hubConnection;
    private readonly MirrorSyncStatus _mirrorStatus;
    private RpcClientSubscription<CameraSyncStateDto>? _subscription;
    private bool _loggedVersionMismatch;
    private bool _loggedNonFinite;
    private string? _currentRoomName;
    private uint _localSequence;
    // Current subscription's follow preference. Retained across quick unsubscribe/resubscribe
    // cycles for the same room to preserve client detach state.
    private bool _followRequested = true;
    private readonly SemaphoreSlim _engagementLock = new(1, 1);
    private readonly SemaphoreSlim _subscriptionLock = new(1, 1);

    // Whether the native camera follower was last committed as engaged. It is re-committed
    // whenever the desired state changes and on every game start.
    private bool _engaged;

    public CameraReceiveService(
        ILogger<CameraReceiveService> logger,
        HubConnectionService hubConnection,
        CredentialsConfig credentials,
        MirrorSyncStatus mirrorStatus)
        : base(logger, credentials, NordeTecIPC.LeagueBroadcast.Commands.Feature.CameraSync)
    {
        _logger = logger;
        _hubConnection = hubConnection;
        _mirrorStatus = mirrorStatus;
    }

    protected override Task OnFeatureAvailableAsync(CancellationToken cancellationToken)
    {
        // The follower state has to be re-committed every game start: a restart resets the
        // game's session state.
        LeagueConnector.GameStarted += OnGameStarted;

        return Task.CompletedTask;
    }

    private void OnGameStarted(object? sender, EventArgs e)
    {
        // With no subscription there is nothing to follow; StopReceivingCore has already released
        // the follower.
        if (_subscription == null)
        {
            return;
        }

        // The task is not awaited: the event handler returns at once and failures are caught and
        // logged inside ApplyEngagementAsync.
        ApplyEngagementAsync(force: true, "game start");
    }

    /// <summary>
    /// The follower is engaged only while following is requested and the host either
    /// announces its camera broadcast On or camera frames have already arrived.
    /// Internal and static so the rule is unit-testable.
    /// </summary>
    internal static bool ShouldEngageFollower(
        bool followRequested,
        RoomCameraBroadcast hostBroadcast,
        bool framesSeen)
    {
        // Once frames arrive, frames are the evidence that the host is streaming.
        return followRequested && (hostBroadcast == RoomCameraBroadcast.On || framesSeen);
    }

    /// <summary>
    /// Evaluated on each call, so it reflects whichever of the three fields changed last.
    /// </summary>
    private bool DesiredEngagement => ShouldEngageFollower(_followRequested, _hostBroadcast, _framesSeen);

    /// <summary>
    /// Brings the follower engagement in line with the desired state. Called when the desired
    /// value can change (the host's broadcast switched, frames arrived, the user toggled
    /// follow) and re-asserts unconditionally on <paramref name="force"/>. The serialized lock
    /// keeps those re-asserts from interleaving.
    /// </summary>
    private async Task ApplyEngagementAsync(bool force, string reason)
    {
        await _engagementLock.WaitAsync();
        try
        {
            var desired = DesiredEngagement;
            // Without force, an unchanged desired state skips the game call; force re-sends even
            // when _engaged already matches, because the game may have lost it.
            if (!force && desired == _engaged)
            {
                return;
            }

            // _engaged is recorded before the game call, so an unreachable game still counts as
            // committed; only a forced re-assert or a later state change sends it again.
            _engaged = desired;
            // The follower only counts as enabled once the game accepted the request.
            var reached = await LeagueConnector.SetCameraFollowEnabled(desired);
            // Enabled is reported only when both the desired state is engaged and the game
            // acknowledged it; a release always reports false.
            _mirrorStatus.CameraFollowEnabled = desired && reached;

            if (!reached)
            {
                // Expected while no game is loaded — the next game start re-asserts.
                _logger.LogDebug("CameraReceiveService: camera follower not reachable ({Reason}) — will re-assert on game start", reason);
                return;
            }

            _logger.LogInformation("CameraReceiveService: camera follower {State} ({Reason})",
                desired ? "engaged" : "released", reason);
        }
        catch (Exception ex)
        {
            _mirrorStatus.CameraFollowEnabled = false;
            _logger.LogWarning(ex, "CameraReceiveService: Failed to apply camera follower state ({Reason})",
                reason);
        }
        finally
        {
            _engagementLock.Release();
        }
    }

    private RoomCameraBroadcast _hostBroadcast;

    // Whether any camera frame has arrived since this subscription was established.
    private volatile bool _framesSeen;

    /// <summary>
    /// Records the host's announced broadcast state and re-evaluates the follower engagement.
    /// </summary>
    public Task SetHostCameraBroadcast(RoomCameraBroadcast state)
    {
        // Repeated identical announcements cause no status write, log or engagement re-evaluation.
        if (_hostBroadcast == state)
        {
            return Task.CompletedTask;
        }

        _hostBroadcast = state;
        _mirrorStatus.HostCameraBroadcast = (int)state;
        if (state == RoomCameraBroadcast.Off)
        {
            // The host says its broadcast is Off: forget any frames observed before, so they
            // cannot keep the follower engaged.
            _framesSeen = false;
        }

        _logger.LogInformation("CameraReceiveService: host camera broadcast is {State}", state);
        return ApplyEngagementAsync(force: false, "host capability");
    }

    protected override async Task OnFeatureRevokedAsync(CancellationToken cancellationToken)
    {
        LeagueConnector.GameStarted -= OnGameStarted;

        await StopReceiving();
    }

    public async Task<bool> StartReceiving(string roomName)
    {
        await _subscriptionLock.WaitAsync();
        try
        {
            return await StartReceivingCore(roomName);
        }
        finally
        {
            _subscriptionLock.Release();
        }
    }

    private async Task<bool> StartReceivingCore(string roomName)
    {
        var rpcClient = _hubConnection.RpcClient;
        if (rpcClient == null || !rpcClient.IsConnected)
        {
            _logger.LogWarning("CameraReceiveService: Cannot start receiving, not connected");
            return false;
        }

        // Preserve prior follow preference for rejoin within the same room; any other
        // subscribe starts out following.
        var hadSubscriptionBefore = _subscription != null;
        var isRoomSwitch = !string.Equals(_currentRoomName, roomName, StringComparison.Ordinal);
        var followForSubscribe = ShouldFollowOnSubscribe(roomName, _currentRoomName, hadSubscriptionBefore, _followRequested);
        // A rejoin of the same room keeps the frame evidence; a room switch or first subscribe
        // starts without it, so a new host must prove itself again.
        var framesSeenForSubscribe = _framesSeen && hadSubscriptionBefore && !isRoomSwitch;

        // Tearing down first resets _followRequested and _framesSeen, which is why both were
        // captured above and are restored only after the new subscription exists.
        await StopReceivingCore();

        try
        {
            _subscription = await rpcClient.SubscribeAsync<CameraSyncStateDto>(
                "game.subscribe_camera_state",
                roomName);

            _subscription.EventReceived += OnCameraStateEvent;
            _loggedVersionMismatch = false;
            _loggedNonFinite = false;
            // Sequence restarts at 1 for each subscription, so the downstream dedupe sees a fresh
            // increasing run instead of a value below the last one forwarded.
            _localSequence = 0; // Reset so the first forwarded frame's Sequence=1 is never a dedupe regression.
            _followRequested = followForSubscribe;
            _framesSeen = framesSeenForSubscribe;
            _currentRoomName = roomName;
            _mirrorStatus.CameraFollowRequested = followForSubscribe;
            _mirrorStatus.CameraLastUpdateUtc = 0;
            await ApplyEngagementAsync(force: false, $"subscribed to {roomName}");

            _logger.LogInformation("CameraReceiveService: Subscribed to camera state for room {RoomName}", roomName);
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "CameraReceiveService: Failed to subscribe to camera state for room {RoomName}", roomName);
            return false;
        }
    }

    internal static bool ShouldFollowOnSubscribe(
        string roomName,
        string? currentRoomName,
        bool hasSubscription,
        bool followEnabled)
    {
        // Only a rejoin of the room already subscribed keeps the previous preference; ordinal
        // comparison means names differing only in case count as different rooms.
        var isSameRoomReconnect = hasSubscription &&
                                  string.Equals(currentRoomName, roomName, StringComparison.Ordinal);
        // Example: same room with follow off gives false; a different room, or no prior
        // subscription, always gives true.
        return !isSameRoomReconnect || followEnabled;
    }

    public async Task StopReceiving()
    {
        await _subscriptionLock.WaitAsync();
        try
        {
            await StopReceivingCore();
        }
        finally
        {
            _subscriptionLock.Release();
        }
    }

    private async Task StopReceivingCore()
    {
        var hadSubscription = _subscription != null;

        if (hadSubscription)
        {
            _subscription!.EventReceived -= OnCameraStateEvent;
            await _subscription.DisposeAsync();
            _subscription = null;
        }

        _currentRoomName = null;
        // Cleared for the release below; reset to the default afterwards.
        _followRequested = false;
        _framesSeen = false;
        _mirrorStatus.CameraFollowRequested = false;
        _mirrorStatus.CameraLastUpdateUtc = 0;

        // The release is forced only when a subscription existed; without one the follower was
        // never engaged by this service.
        if (hadSubscription)
        {
            await ApplyEngagementAsync(force: true, "stopped receiving");
        }

        // Reset to the default so the next subscribe to any room starts following.
        _followRequested = true;

        // Set after the forced apply, so the status reads disabled even if that apply reported the
        // game reachable.
        _mirrorStatus.CameraFollowEnabled = false;
    }

    public Task SetFollowEnabled(bool enabled)
    {
        // Stored even without a subscription; the next StartReceivingCore overwrites it unless it
        // is a same-room rejoin.
        _followRequested = enabled;
        _mirrorStatus.CameraFollowRequested = enabled;
        return ApplyEngagementAsync(force: false, enabled ? "follow requested" : "detach requested");
    }

    private void OnCameraStateEvent(CameraSyncStateDto state)
    {
        // Host must not receive-follow its own camera (avoid echo loops).
        if (_mirrorStatus.IsHosting)
        {
            return;
        }

        // User detach hotkey/command disables game-follow until follow is explicitly re-enabled.
        if (!_followRequested)
        {
            return;
        }

        if (state.SchemaVersion != SupportedSchemaVersion)
        {
            if (!_loggedVersionMismatch)
            {
                _logger.LogWarning(
                    "CameraReceiveService: Dropping camera state with unsupported schema version {Version} (expected {Expected})",
                    state.SchemaVersion, SupportedSchemaVersion);
                _loggedVersionMismatch = true;
            }
            return;
        }

        if (!HasFiniteValues(state))
        {
            if (!_loggedNonFinite)
            {
                _logger.LogWarning("CameraReceiveService: Dropping camera state with non-finite values (seq={Sequence})", state.Sequence);
                _loggedNonFinite = true;
            }
            return;
        }

        // Updated only for frames that passed schema and finiteness checks.
        _mirrorStatus.CameraLastUpdateUtc = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        // Frames are the receiving side's proof that the host is streaming. Act on the
        // first one so the follower does not wait for the host's next announcement.
        if (!_framesSeen && _hostBroadcast != RoomCameraBroadcast.Off)
        {
            _framesSeen = true;
            // Not awaited so frame handling is not delayed; the engagement lock serializes it with
            // other applies.
            _ = ApplyEngagementAsync(force: false, "first camera frame");
        }

        // Sequence is assigned locally and only ever goes up (the wire value from the host is
        // ignored).
        LeagueConnector.SendCameraTarget(
            state.PosX, state.PosY, state.PosZ,
            state.RotYaw, state.RotPitch, state.RotRoll,
            state.VelX, state.VelY, state.VelZ,
            state.IsTeleport,
            NextSequence());
    }

    private uint NextSequence()
    {
        return ++_localSequence;
    }

    /// <summary>
    /// Returns true if every float field on the DTO is finite (NaN / +Inf / -Inf are rejected).
    /// </summary>
    public static bool HasFiniteValues(CameraSyncStateDto state)
    {
        // Integer fields are excluded: they cannot be non-finite. Only the
        // float fields actually need the NaN/Infinity guard.
        return float.IsFinite(state.PosX) && float.IsFinite(state.PosY) && float.IsFinite(state.PosZ) &&
               float.IsFinite(state.RotYaw) && float.IsFinite(state.RotPitch) && float.IsFinite(state.RotRoll) &&
               float.IsFinite(state.VelX) && float.IsFinite(state.VelY) && float.IsFinite(state.VelZ);
    }
}
