using MiviDex.Common.Hotkey;

namespace MiviDex.Common.Config;

/// <summary>
/// A hotkey bound to a telestrator action.
/// </summary>
public class TelestratorHotkeyBinding : HotkeyBinding
{
    public TelestratorHotkeyAction Action { get; set; }
}
