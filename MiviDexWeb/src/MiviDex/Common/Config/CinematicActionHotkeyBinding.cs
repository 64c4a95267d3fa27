using MiviDex.Common.Hotkey;

namespace MiviDex.Common.Config;

/// <summary>
/// A hotkey bound to a cinematic action.
/// </summary>
public class CinematicActionHotkeyBinding : HotkeyBinding
{
    public CinematicHotkeyAction Action { get; set; }
}
