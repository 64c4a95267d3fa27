using System.Text.Json.Serialization;

namespace MiviDex.Web.Api.Dto.TwitchApiModels;

/// <summary>
/// The body of Twitch's end-prediction call.
/// </summary>
public class EndPredictionRequest : EndPredictionDto
{
    [JsonPropertyName("broadcaster_id")]
    public string? BroadcasterId { get; set; }
}
