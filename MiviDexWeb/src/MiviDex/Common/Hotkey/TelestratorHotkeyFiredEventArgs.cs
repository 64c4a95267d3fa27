using MiviDex.Common.Config;

namespace MiviDex.Common.Hotkey;

/// <summary>
/// A fired telestrator hotkey: an action, or the id of the brush preset to apply.
/// </summary>
public class TelestratorHotkeyFiredEventArgs(TelestratorHotkeyAction? action, string? presetId) : EventArgs
{
    public TelestratorHotkeyAction? Action { get; } = action;
    public string? PresetId { get; } = presetId;
}
