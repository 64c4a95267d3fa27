using MiviDex.Common.Config;

namespace MiviDex.Common.Hotkey;

/// <summary>
/// The telestrator's action and brush-preset hotkeys from TelestratorConfig.
/// </summary>
public sealed class TelestratorHotkeySource(TelestratorConfig config, TelestratorHotkeyHandler handler) : IHotkeySource
{
    public bool IsEnabled => true;

    public bool HasBindings =>
        config.Hotkeys.Any(binding => binding.HotkeyCode.Length > 0)
        || config.PresetHotkeys.Any(binding => binding.HotkeyCode.Length > 0);

    public event EventHandler? BindingsChanged;

    /// <summary>
    /// Each call adds another handler, so Initialize must run only once, or BindingsChanged fires
    /// several times per config change.
    /// </summary>
    public void Initialize() => config.ConfigChanged += (_, _) => BindingsChanged?.Invoke(this, EventArgs.Empty);

    public bool HandleKeyDown(KeyWithModifiers key)
    {
        // Action hotkeys are checked first, so they win over a preset bound to the same key. Find
        // returns the first match in list order.
        var action = config.Hotkeys.Find(key.Matches);
        if (action != null)
        {
            handler.FireAction(action.Action);
            return true;
        }
        var preset = config.PresetHotkeys.Find(key.Matches);
        if (preset == null) return false;
        handler.FirePreset(preset.PresetId);
        return true;
    }

    public bool HandleKeyUp(KeyWithModifiers key) => false;

    public void Reset()
    {
    }
}
