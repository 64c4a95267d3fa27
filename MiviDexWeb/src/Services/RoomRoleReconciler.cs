using System.Linq;
using MiviDex.Rpc.Contracts;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services;

/// <summary>
/// Drives the local machine's role in the currently-joined spectate room from each roster push:
/// flips <see cref="MirrorSyncStatus.IsHosting"/> (and the room name) plus, on losing host, the
/// camera broadcast. Also mirrors the active host's in-game and camera broadcast state.
/// </summary>
public class RoomRoleReconciler
{
    private readonly ILogger<RoomRoleReconciler> _logger;
    private readonly MirrorSyncStatus _mirrorStatus;
    private readonly CameraSyncHostService _cameraSyncHost;
    private readonly ICameraReceiveService _cameraReceive;
    private readonly object _lock = new();

    public RoomRoleReconciler(
        ILogger<RoomRoleReconciler> logger,
        MirrorSyncStatus mirrorStatus,
        CameraSyncHostService cameraSyncHost,
        ICameraReceiveService cameraReceive)
    {
        _logger = logger;
        _mirrorStatus = mirrorStatus;
        _cameraSyncHost = cameraSyncHost;
        _cameraReceive = cameraReceive;
    }

    /// <summary>
    /// Applies the fresh full roster. The member with this machine's id gives it the host role when
    /// flagged as the active host; a roster that doesn't contain this machine's own member id
    /// drops the host role.
    /// </summary>
    public void Apply(string roomName, string ownMemberId, IReadOnlyList<RoomMemberDto> members)
    {
        // Incomplete input is ignored and leaves the current role untouched.
        if (string.IsNullOrEmpty(roomName) || string.IsNullOrEmpty(ownMemberId) || members == null)
        {
            return;
        }

        var self = members.FirstOrDefault(m => m.MemberId == ownMemberId);
        if (self is null)
        {
            // Missing from the roster always drops hosting; the host state is left untouched.
            ApplyRole(roomName, false, "not in roster");
            return;
        }

        // When several members are flagged, the first one in roster order counts as the host.
        var activeHost = members.FirstOrDefault(m => m.IsActiveHost);
        ApplyRole(roomName, self.IsActiveHost, "roster");
        ApplyHostState(activeHost);
    }

    /// <summary>
    /// Called when the room is left: drops the host role and resets the host state.
    /// </summary>
    public void Clear()
    {
        ApplyRole(null, false, "left room");
        ApplyHostState(null);
    }

    private void ApplyHostState(RoomMemberDto? activeHost)
    {
        // Tracks whether the active host is currently in-game.
        _mirrorStatus.IsHostInGame = activeHost?.State == RoomMemberStateService.InGame;
        // Game time is cleared whenever the host is not in-game, including when there is no host.
        if (!_mirrorStatus.IsHostInGame)
        {
            _mirrorStatus.ClearGameTime();
        }
        ApplyHostCameraBroadcast(activeHost);
    }

    private void ApplyHostCameraBroadcast(RoomMemberDto? activeHost)
    {
        // Only the active host's camera-broadcast state matters here — never our own.
        var hostCameraBroadcast = (RoomCameraBroadcast)(activeHost?.CameraBroadcast ?? (int)RoomCameraBroadcast.Unknown);
        _ = SetHostCameraBroadcastAsync(hostCameraBroadcast);
    }

    private async Task SetHostCameraBroadcastAsync(RoomCameraBroadcast state)
    {
        try
        {
            await _cameraReceive.SetHostCameraBroadcast(state);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[RoomRole] Applying the host's camera broadcast state failed");
        }
    }

    private void ApplyRole(string? roomName, bool isActiveHost, string reason)
    {
        bool becameHost;
        bool lostHost;
        // Reading and writing IsHosting under one lock makes becameHost and lostHost fire once per
        // transition even with concurrent roster pushes.
        lock (_lock)
        {
            var wasHosting = _mirrorStatus.IsHosting;
            becameHost = isActiveHost && !wasHosting;
            lostHost = !isActiveHost && wasHosting;

            _mirrorStatus.IsHosting = isActiveHost;
            // The room name is kept only while hosting.
            _mirrorStatus.ActiveRoomNameForHost = isActiveHost ? roomName : null;
        }

        if (becameHost)
        {
            _logger.LogInformation("[RoomRole] This machine is now the active host of {RoomName} ({Reason})", roomName, reason);
        }
        else if (lostHost)
        {
            _logger.LogInformation("[RoomRole] This machine is no longer the active host ({Reason})", reason);
            // Broadcast is turned off only on the hosting to not hosting transition; becoming host
            // does not enable it.
            _ = ReleaseCameraBroadcastAsync();
        }
    }

    private async Task ReleaseCameraBroadcastAsync()
    {
        try
        {
            await _cameraSyncHost.SetBroadcastEnabledAsync(false);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[RoomRole] Releasing camera broadcast after losing host failed");
        }
    }
}
