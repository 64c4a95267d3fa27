using MiviDex.Common.Config;

namespace MiviDex.Common.Hotkey;

/// <summary>
/// The mirror-sync hotkeys: resync, camera peek (held: detach from the host's camera until
/// released) and camera follow toggle.
/// </summary>
public sealed class MirrorSyncHotkeySource(MirrorSyncConfig config) : IHotkeySource
{
    private bool _peekHeld;

    public bool IsEnabled => true;

    public bool HasBindings =>
        IsBound(config.ResyncHotkey) || IsBound(config.CameraPeekHotkey) || IsBound(config.CameraToggleFollowHotkey);

    /// <summary>
    /// MirrorSyncConfig announces no binding changes; HasBindings reads the stored bindings live.
    /// </summary>
    public event EventHandler? BindingsChanged { add { } remove { } }

    public void Initialize()
    {
    }

    public bool HandleKeyDown(KeyWithModifiers key)
    {
        if (key.Matches(config.ResyncHotkey))
        {
            HotkeyEventBus.FireMirrorSyncResync();
            return true;
        }
        if (key.Matches(config.CameraPeekHotkey))
        {
            // Key repeat while held does not start the peek again.
            if (!_peekHeld)
            {
                _peekHeld = true;
                HotkeyEventBus.FireCameraPeekStart();
            }
            return true;
        }
        if (key.Matches(config.CameraToggleFollowHotkey))
        {
            HotkeyEventBus.FireCameraFollowToggle();
            return true;
        }
        return false;
    }

    public bool HandleKeyUp(KeyWithModifiers key)
    {
        if (!_peekHeld || !key.IsKeyOf(config.CameraPeekHotkey)) return false;
        _peekHeld = false;
        HotkeyEventBus.FireCameraPeekEnd();
        return true;
    }

    public void Reset() => _peekHeld = false;

    private static bool IsBound(HotkeyBinding binding) => !string.IsNullOrEmpty(binding.HotkeyCode);
}
