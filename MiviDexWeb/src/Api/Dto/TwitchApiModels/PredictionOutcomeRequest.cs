using System.Text.Json.Serialization;

namespace MiviDex.Web.Api.Dto.TwitchApiModels;

/// <summary>
/// An outcome of a prediction being created; Twitch takes only its title.
/// </summary>
public class PredictionOutcomeRequest
{
    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;
}
