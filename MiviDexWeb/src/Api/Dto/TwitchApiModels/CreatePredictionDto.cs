using System.Text.Json.Serialization;

namespace MiviDex.Web.Api.Dto.TwitchApiModels;

public class CreatePredictionDto
{
    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// Outcomes starts empty and is sent as it stands.
    /// </summary>
    [JsonPropertyName("outcomes")]
    public List<PredictionOutcomeRequest> Outcomes { get; set; } = [];

    /// <summary>
    /// Seconds the prediction takes entries.
    /// </summary>
    [JsonPropertyName("prediction_window")]
    public int PredictionWindow { get; set; }
}
