using MiviDex.Common.Style.Shared;

namespace MiviDex.GameLib.Ingame.State.Data;

/// <summary>
/// A player's resource bar and which resource it is (the style picks the bar's look by it).
/// </summary>
public class IngameResourceData
{
    public float Current { get; set; }
    public float Max { get; set; }
    public ResourceType Type { get; set; }
}
