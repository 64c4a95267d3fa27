using Microsoft.Extensions.Logging;
using MiviDex.Common.Auth.Config;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Rpc.Contracts;
using MiviDex.Rpc.Contracts.Generated;
using Farsight;

namespace MiviDex.Web.Services;

/// <summary>
/// Host-side service that subscribes to lblib camera_state and forwards it to the room.
/// </summary>
public class CameraSyncHostService : FeatureGatedHostedService
{
    /// <summary>
    /// How often the host's camera is sent to the room. 80 ms (12.5 Hz); `IsTeleport`
    /// events bypass the sampler so they are still sent immediately.
    /// </summary>
    private static readonly TimeSpan SampleInterval = TimeSpan.FromMilliseconds(80);

    private readonly ILogger<CameraSyncHostService> _logger;
    private readonly HubConnectionService _hubConnection;
    private readonly MirrorSyncStatus _mirrorStatus;
    private readonly RoomSessionCoordinator _roomCoordinator;
    private readonly IRpcSerializerProvider _serializer;
    private LatestWinsSampler<Farsight.CameraStateEventArgs>? _sampler;

    // Suspends camera sends after repeated failures so a persistent break cannot turn this
    // into a hot retry loop; after the cooldown, sending is tried again.
    private readonly ConsecutiveFailureBreaker _sendBreaker = new(threshold: 8, cooldown: TimeSpan.FromSeconds(30));

    public CameraSyncHostService(
        ILogger<CameraSyncHostService> logger,
        HubConnectionService hubConnection,
        CredentialsConfig credentials,
        MirrorSyncStatus mirrorStatus,
        RoomSessionCoordinator roomCoordinator,
        IRpcSerializerProvider serializer)
        : base(logger, credentials, NordeTecIPC.LeagueBroadcast.Commands.Feature.CameraSync)
    {
        _logger = logger;
        _hubConnection = hubConnection;
        _mirrorStatus = mirrorStatus;
        _roomCoordinator = roomCoordinator;
        _serializer = serializer;
    }

    protected override Task OnFeatureAvailableAsync(CancellationToken cancellationToken)
    {
        _sampler = new LatestWinsSampler<Farsight.CameraStateEventArgs>(
            SampleInterval,
            state => SendCameraStateAsync(state));

        LeagueConnector.CameraStateReceived += OnCameraStateReceived;

        // Start the camera service when a game starts, in case the game is launched after
        // broadcasting was enabled (e.g. host joined a room before launching the game).
        LeagueConnector.GameStarted += OnGameStarted;

        // Re-announce the broadcast state whenever the room is entered or re-entered.
        _roomCoordinator.RoomJoined += OnRoomEnteredAsync;
        _roomCoordinator.RoomRejoined += OnRoomEnteredAsync;

        return Task.CompletedTask;
    }

    private Task OnRoomEnteredAsync(string roomName)
    {
        // Announces the current toggle on every join or rejoin, so peers entering late or after a
        // reconnect learn the state; sends nothing while disconnected.
        return PublishBroadcastStateAsync(roomName, _mirrorStatus.BroadcastCamera);
    }

    /// <summary>
    /// Host-side camera toggle. Stops or starts the lblib CameraSync service in-process
    /// and publishes the new mode to the room so peers can auto-engage the follower.
    ///
    /// The room-level shared mode is what clients consume and is published regardless of
    /// whether the lib-level service could be started.
    /// </summary>
    public async Task SetBroadcastEnabledAsync(bool enabled)
    {
        if (_mirrorStatus.BroadcastCamera == enabled)
        {
            return;
        }

        // Set before any awaits so a concurrent call with the same value returns early instead of
        // repeating the announcement.
        _mirrorStatus.BroadcastCamera = enabled;

        var roomName = _roomCoordinator.CurrentRoomName;
        if (roomName != null)
        {
            // The room announcement goes out before the lib service start/stop and does not depend
            // on whether that succeeds.
            await PublishBroadcastStateAsync(roomName, enabled);
        }

        if (enabled)
        {
            await TryStartCameraServiceAsync();
        }
        else
        {
            await TryStopCameraServiceAsync(CancellationToken.None);
        }
    }

    private async Task PublishBroadcastStateAsync(string roomName, bool enabled)
    {
        try
        {
            var rpcClient = _hubConnection.RpcClient;
            if (rpcClient == null || !rpcClient.IsConnected)
            {
                return;
            }

            var request = new SetCameraBroadcast_Args
            {
                RoomName = roomName,
                Enabled = enabled,
            };

            var msgpack = _serializer.Serialize(request).ToArrayAndDispose();
            await rpcClient.CallRawAsync("room.set_camera_broadcast", msgpack);
            _logger.LogInformation("CameraSyncHostService: Announced camera broadcast {State} for room {RoomName}",
                enabled ? "on" : "off", roomName);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "CameraSyncHostService: Failed to announce camera broadcast for room {RoomName}", roomName);
        }
    }

    private async Task TryStartCameraServiceAsync()
    {
        try
        {
            if (!await LeagueConnector.StartCameraSyncService())
            {
                // Not started yet is the expected outcome while no game is loaded — the next
                // game start retries.
                _logger.LogDebug("CameraSyncHostService: lblib camera service not started yet (no game?) — will retry on game start");
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "CameraSyncHostService: Error starting lblib camera service");
        }
    }

    private async Task TryStopCameraServiceAsync(CancellationToken cancellationToken)
    {
        // Best-effort and bounded: wait at most two seconds for the lib to confirm the stop.
        if (!LeagueConnector.IsConnected())
        {
            return;
        }

        try
        {
            await LeagueConnector.StopCameraSyncService().WaitAsync(TimeSpan.FromSeconds(2), cancellationToken);
        }
        catch (TimeoutException)
        {
            _logger.LogWarning("CameraSyncHostService: Timed out waiting for CameraSync to stop");
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // The caller is shutting down; the stop is abandoned silently.
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "CameraSyncHostService: Error stopping CameraSync service");
        }
    }

    private void OnGameStarted(object? sender, EventArgs e)
    {
        // Game starts only restart the lib service while the host still has broadcasting on.
        if (!_mirrorStatus.BroadcastCamera)
        {
            return;
        }

        _ = TryStartCameraServiceAsync();
    }

    protected override async Task OnFeatureRevokedAsync(CancellationToken cancellationToken)
    {
        LeagueConnector.CameraStateReceived -= OnCameraStateReceived;
        LeagueConnector.GameStarted -= OnGameStarted;
        _roomCoordinator.RoomJoined -= OnRoomEnteredAsync;
        _roomCoordinator.RoomRejoined -= OnRoomEnteredAsync;

        // Disposed after unsubscribing, so no new frame can push into a disposed sampler.
        _sampler?.Dispose();
        _sampler = null;

        // Clear room-level shared state in case feature loss interrupted explicit toggle-off.
        if (_mirrorStatus.BroadcastCamera)
        {
            var roomName = _roomCoordinator.CurrentRoomName;
            if (roomName != null)
            {
                await PublishBroadcastStateAsync(roomName, false);
            }
        }

        // Cleared after the announcement, whose outcome is ignored, so a reconnect re-announce
        // through OnRoomEnteredAsync cannot restate on.
        _mirrorStatus.BroadcastCamera = false;

        // Stop the lib service if it was started, so the game is released from being driven by us.
        await TryStopCameraServiceAsync(cancellationToken);
    }

    private void OnCameraStateReceived(object? sender, Farsight.CameraStateEventArgs state)
    {
        try
        {
            if (!_mirrorStatus.IsHosting)
            {
                return;
            }

            if (!_mirrorStatus.BroadcastCamera)
            {
                return;
            }

            var rpcClient = _hubConnection.RpcClient;
            if (rpcClient == null || !rpcClient.IsConnected)
            {
                return;
            }

            var roomName = _mirrorStatus.ActiveRoomNameForHost;
            if (string.IsNullOrEmpty(roomName))
            {
                return;
            }

            // Teleports are never delayed by the sampler.
            if (state.IsTeleport)
            {
                _ = SendCameraStateAsync(state);
                return;
            }

            // Null once the feature is revoked; a late event is then dropped.
            _sampler?.Push(state);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "CameraSyncHostService: Error handling camera state");
        }
    }

    private async Task SendCameraStateAsync(Farsight.CameraStateEventArgs state)
    {
        try
        {
            // Re-check at send time: avoid transmitting a state captured before hosting or
            // broadcasting was switched off.
            if (!_mirrorStatus.IsHosting)
            {
                return;
            }

            if (!_mirrorStatus.BroadcastCamera)
            {
                return;
            }

            var rpcClient = _hubConnection.RpcClient;
            if (rpcClient == null || !rpcClient.IsConnected)
            {
                return;
            }

            var roomName = _mirrorStatus.ActiveRoomNameForHost;
            if (string.IsNullOrEmpty(roomName))
            {
                return;
            }

            // While suspended after repeated failures, drop frames instead of spinning.
            if (_sendBreaker.IsSuspended(DateTimeOffset.UtcNow))
            {
                return;
            }

            var stateDto = new CameraSyncStateDto
            {
                RoomName = roomName,
                SenderMemberId = _mirrorStatus.MemberId ?? string.Empty,
                SchemaVersion = 1,
                PosX = state.PosX,
                PosY = state.PosY,
                PosZ = state.PosZ,
                RotYaw = state.RotYaw,
                RotPitch = state.RotPitch,
                RotRoll = state.RotRoll,
                VelX = state.VelX,
                VelY = state.VelY,
                VelZ = state.VelZ,
                IsTeleport = state.IsTeleport,
                UtcTimestamp = state.UtcTimestamp,
                Sequence = state.Sequence
            };

            await rpcClient.CallAsync("game.send_camera_state", new SendCameraStateArgs { State = stateDto });
            // Any success resets the consecutive-failure count toward the threshold of 8.
            _sendBreaker.RecordSuccess();
            // No per-send logging: this runs for every sampled frame.
        }
        catch (Exception ex)
        {
            // Only the failure that trips the breaker logs the suspension warning; others log as
            // errors.
            if (_sendBreaker.RecordFailure(DateTimeOffset.UtcNow))
            {
                _logger.LogWarning(ex, "CameraSyncHostService: Suspending camera state sends for 30s after repeated failures");
            }
            else
            {
                _logger.LogError(ex, "CameraSyncHostService: Error sending camera state");
            }
        }
    }
}
