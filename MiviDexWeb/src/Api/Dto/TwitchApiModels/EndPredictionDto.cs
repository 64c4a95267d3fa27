using System.Text.Json.Serialization;

namespace MiviDex.Web.Api.Dto.TwitchApiModels;

public class EndPredictionDto
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// RESOLVED (needs WinningOutcomeId), CANCELED or LOCKED.
    /// </summary>
    [JsonPropertyName("status")]
    public string Status { get; set; } = "RESOLVED";

    /// <summary>
    /// When WinningOutcomeId is null it is left out of the JSON, so CANCELED or LOCKED requests
    /// carry no winner field.
    /// </summary>
    [JsonPropertyName("winning_outcome_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? WinningOutcomeId { get; set; }
}
