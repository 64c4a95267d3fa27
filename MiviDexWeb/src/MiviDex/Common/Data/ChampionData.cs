using System.Text.Json.Serialization;

namespace MiviDex.Common.Data;

/// <summary>
/// A champion of one game version as the asset cache holds it; the portrait is a web path under
/// the hosted cache.
/// </summary>
public class ChampionData
{
    public int Id { get; set; }

    public string Alias { get; set; } = "";

    public string Name { get; set; } = "";

    public string SquareImg { get; set; } = "";

    public List<ChampionAbilityData> Spells { get; set; } = new();

    public SimpleChampionData ToSimpleChampionData() => new() { Id = Id, Alias = Alias, Name = Name };
}
