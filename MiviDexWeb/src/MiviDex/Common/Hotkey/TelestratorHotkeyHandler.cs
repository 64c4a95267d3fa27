using MiviDex.Common.Config;

namespace MiviDex.Common.Hotkey;

/// <summary>
/// Hands fired telestrator hotkeys on to the drawing UI (WebUISocketServer listens on HotkeyFired).
/// </summary>
public sealed class TelestratorHotkeyHandler
{
    public event EventHandler<TelestratorHotkeyFiredEventArgs>? HotkeyFired;

    public void FireAction(TelestratorHotkeyAction action) =>
        HotkeyFired?.Invoke(this, new TelestratorHotkeyFiredEventArgs(action, null));

    public void FirePreset(string presetId) =>
        HotkeyFired?.Invoke(this, new TelestratorHotkeyFiredEventArgs(null, presetId));
}
