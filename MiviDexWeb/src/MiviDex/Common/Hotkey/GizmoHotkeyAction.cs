namespace MiviDex.Common.Hotkey;

/// <summary>
/// The scene-editor gizmo actions a hotkey can trigger.
/// </summary>
public enum GizmoHotkeyAction
{
    Move,
    Rotate,
    Scale,
    ToggleCoordinateSpace,
    ToggleStaging,
    CaptureStagedPose
}
