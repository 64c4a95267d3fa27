namespace MiviDex.Common.Data;

/// <summary>
/// A champion as the overlays name it: the numeric id, the alias used in asset paths and the
/// display name.
/// </summary>
public class SimpleChampionData
{
    public int Id { get; set; }

    public string Alias { get; set; } = "";

    public string Name { get; set; } = "";
}
