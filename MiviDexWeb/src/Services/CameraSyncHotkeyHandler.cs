using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MiviDex.Common.Hotkey;

namespace MiviDex.Web.Services;

/// <summary>
/// Maps the camera peek/toggle hotkeys onto game-follow detach.
///
/// Both act only while an active mirrored-room follow session exists (receiving and
/// not hosting).
///
/// Peek is hold-to-peek: the follow state observed at first press is restored on
/// release, so peeking while already detached does not grant a follow the user never
/// granted. A second Start while already peeking does not recapture the state, so the
/// captured state stays the original one.
/// </summary>
public sealed class CameraSyncHotkeyHandler : IHostedService
{
    private readonly MirrorSyncStatus _mirrorStatus;
    private readonly ICameraReceiveService _cameraReceive;
    private readonly ILogger<CameraSyncHotkeyHandler> _logger;

    private bool _followBeforePeek;
    private bool _peeking;

    public CameraSyncHotkeyHandler(
        MirrorSyncStatus mirrorStatus,
        ICameraReceiveService cameraReceive,
        ILogger<CameraSyncHotkeyHandler> logger)
    {
        _mirrorStatus = mirrorStatus;
        _cameraReceive = cameraReceive;
        _logger = logger;
        _followBeforePeek = true;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        HotkeyEventBus.CameraPeekStartEvent += OnPeekStart;
        HotkeyEventBus.CameraPeekEndEvent += OnPeekEnd;
        HotkeyEventBus.CameraFollowToggleEvent += OnFollowToggle;
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        HotkeyEventBus.CameraPeekStartEvent -= OnPeekStart;
        HotkeyEventBus.CameraPeekEndEvent -= OnPeekEnd;
        HotkeyEventBus.CameraFollowToggleEvent -= OnFollowToggle;
        return Task.CompletedTask;
    }

    private bool HasActiveFollowSession => _mirrorStatus.IsReceiving && !_mirrorStatus.IsHosting;

    private void OnPeekStart()
    {
        // Only the first Start of a peek captures the state; repeats while held keep the original.
        if (!_peeking)
        {
            _followBeforePeek = _mirrorStatus.CameraFollowRequested;
            _peeking = true;
        }

        Apply(followEnabled: false, reason: "peek start (detach)");
    }

    private void OnPeekEnd()
    {
        // An End without a matching Start restores following, the same default as the constructor.
        var restoreTo = _peeking ? _followBeforePeek : true;
        // Cleared even when the session is inactive, so a stale peek cannot capture wrong state
        // later.
        _peeking = false;
        Apply(followEnabled: restoreTo, reason: "peek end (restore)");
    }

    private void OnFollowToggle()
    {
        // Toggles against the current requested follow state.
        Apply(followEnabled: !_mirrorStatus.CameraFollowRequested, reason: "toggle follow");
    }

    private void Apply(bool followEnabled, string reason)
    {
        // Checked at apply time, so a peek that ends after the session closed does nothing, though
        // _peeking is still reset.
        if (!HasActiveFollowSession)
        {
            _logger.LogDebug("Camera hotkey ({Reason}) ignored — no active follow session", reason);
            return;
        }

        // Fire-and-forget so the hotkey thread is never blocked; failures are logged.
        _ = SetFollowSafeAsync(followEnabled, reason);
    }

    private async Task SetFollowSafeAsync(bool followEnabled, string reason)
    {
        try
        {
            await _cameraReceive.SetFollowEnabled(followEnabled);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to handle camera hotkey ({Reason})", reason);
        }
    }
}
