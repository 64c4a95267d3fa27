namespace MiviDex.Common.Data;

/// <summary>
/// A spell's icon as the asset cache holds it: the icon's file name in the game files (.png), its
/// web path under the hosted cache and the spell's name.
/// </summary>
public class ChampionAbilityData
{
    public string IconName { get; set; } = "";
    public string IconAsset { get; set; } = "";
    public string SpellName { get; set; } = "";
}
