using MiviDex.Common.Hotkey;

namespace MiviDex.Common.Config;

/// <summary>
/// A named pool of cinematics; its hotkey plays one of them picked at random.
/// </summary>
public class CinematicRandomGroup : HotkeyBinding
{
    public string GroupId { get; set; } = "";
    public string Name { get; set; } = "";
    public List<string> CinematicIds { get; set; } = [];
}
