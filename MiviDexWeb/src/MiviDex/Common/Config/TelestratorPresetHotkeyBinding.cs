using MiviDex.Common.Hotkey;

namespace MiviDex.Common.Config;

/// <summary>
/// A hotkey that applies the brush preset with PresetId.
/// </summary>
public class TelestratorPresetHotkeyBinding : HotkeyBinding
{
    public string PresetId { get; set; } = "";
}
