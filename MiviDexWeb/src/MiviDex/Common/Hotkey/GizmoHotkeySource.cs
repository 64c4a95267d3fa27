using MiviDex.Common.Config;

namespace MiviDex.Common.Hotkey;

/// <summary>
/// The editor gizmo hotkeys from GizmoHotkeyConfig, offered only while a cinematic editor is open,
/// so plain keys such as W/E/R stay with other programs otherwise.
/// </summary>
public sealed class GizmoHotkeySource(GizmoHotkeyConfig config, CinematicEditorPresence presence) : IHotkeySource
{
    public bool IsEnabled => presence.IsPresent;

    public bool HasBindings => config.Hotkeys.Any(binding => !string.IsNullOrEmpty(binding.HotkeyCode));

    public event EventHandler? BindingsChanged;

    /// <summary>An editor opening or closing changes IsEnabled, so the need for the hook is decided again.</summary>
    public void Initialize() => presence.Changed += (_, _) => BindingsChanged?.Invoke(this, EventArgs.Empty);

    public bool HandleKeyDown(KeyWithModifiers key)
    {
        if (!config.TryGetAction(key, out var action)) return false;
        HotkeyEventBus.FireGizmoAction(action);
        return true;
    }

    public bool HandleKeyUp(KeyWithModifiers key) => false;

    public void Reset()
    {
    }
}
