namespace MiviDex.Common.Data;

/// <summary>
/// A summoner spell of one game version: its name, its icon's file name in the game files and the
/// icon's web path under the hosted cache.
/// </summary>
public class SummonerSpellData
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string IconName { get; set; } = "";
    public string LocalAsset { get; set; } = "";
}
