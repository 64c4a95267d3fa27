using MiviDex.Common.Data;

namespace MiviDex.GameLib.Ingame.State.Data;

/// <summary>
/// One spell of a player as the overlays show it: its rank, charges, the game time it is ready
/// again (0 when ready), its full cooldown and its icon.
/// </summary>
public class IngameAbilityInfo
{
    public string Identifier { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public SpellSlotIndex Slot { get; set; }
    public int Level { get; set; }
    public int Charges { get; set; }
    public float ReadyAt { get; set; }
    public float TotalCooldown { get; set; }
    public ChampionAbilityData? Assets { get; set; }
}
