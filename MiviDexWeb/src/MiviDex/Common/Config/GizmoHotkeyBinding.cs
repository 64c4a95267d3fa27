using MiviDex.Common.Hotkey;

namespace MiviDex.Common.Config;

/// <summary>
/// A hotkey bound to an editor gizmo action.
/// </summary>
public class GizmoHotkeyBinding : HotkeyBinding
{
    public GizmoHotkeyAction Action { get; set; }
}
