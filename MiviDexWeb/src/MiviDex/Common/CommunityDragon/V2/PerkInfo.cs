namespace MiviDex.Common.CommunityDragon.V2;

/// <summary>
/// A rune (perk): its id, name and its icon's web path under the hosted cache.
/// </summary>
public class PerkInfo
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string IconAsset { get; set; } = "";
}
