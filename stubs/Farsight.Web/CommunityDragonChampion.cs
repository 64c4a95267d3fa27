// Stand-in for the maker's Farsight.Web library (not served by any registry): one entry of
// Community Dragon's champion summary.
using System.Text.Json.Serialization;

namespace Farsight.Web;

public class CommunityDragonChampion
{
    [JsonPropertyName("id")]
    public int Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("alias")]
    public string Alias { get; set; } = "";
}
