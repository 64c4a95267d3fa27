// Stand-in for the maker's Farsight.Web library (not served by any registry): its Community Dragon
// client as the drawing RPC calls it, the champion summary of the latest patch. The address is a
// setting (RawBaseUrl) that a run or a test points elsewhere; a failed fetch answers null.
using System.Net.Http.Json;

namespace Farsight.Web;

public static class CommunityDragon
{
    public static string RawBaseUrl { get; set; } = "https://raw.communitydragon.org/latest";

    private static readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(15) };

    public static async Task<List<CommunityDragonChampion>?> GetChampions()
    {
        try
        {
            return await _http.GetFromJsonAsync<List<CommunityDragonChampion>>(
                $"{RawBaseUrl.TrimEnd('/')}/plugins/rcp-be-lol-game-data/global/default/v1/champion-summary.json");
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or System.Text.Json.JsonException)
        {
            return null;
        }
    }
}
