using MiviDex.Common.Hotkey;

namespace MiviDex.Common.Config;

/// <summary>
/// A hotkey that arms the cinematic sequence named SequenceName.
/// </summary>
public class CinematicSequenceHotkeyBinding : HotkeyBinding
{
    public string SequenceName { get; set; } = "";
}
