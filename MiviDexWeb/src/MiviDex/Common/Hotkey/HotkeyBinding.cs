namespace MiviDex.Common.Hotkey;

/// <summary>
/// A key combination as the UI records it: the key's display name, its key code and the held
/// modifiers ("Ctrl", "Shift", "Alt", ...). An empty Hotkey means unbound.
/// </summary>
public class HotkeyBinding
{
    public string Hotkey { get; set; } = "";
    public string HotkeyCode { get; set; } = "";
    public List<string> Modifiers { get; set; } = [];
}
