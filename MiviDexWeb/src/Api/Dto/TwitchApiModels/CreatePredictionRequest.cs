using System.Text.Json.Serialization;

namespace MiviDex.Web.Api.Dto.TwitchApiModels;

/// <summary>
/// The body of Twitch's create-prediction call.
/// </summary>
public class CreatePredictionRequest : CreatePredictionDto
{
    [JsonPropertyName("broadcaster_id")]
    public string? BroadcasterId { get; set; }
}
