using System.Text.Json.Serialization;

namespace MiviDex.Web.Api.Dto.TwitchApiModels;

/// <summary>
/// The envelope Twitch's Helix API wraps its results in; the items sit in "data".
/// </summary>
public class TwitchResponse<T>
{
    [JsonPropertyName("data")]
    public List<T>? Data { get; set; }
}
