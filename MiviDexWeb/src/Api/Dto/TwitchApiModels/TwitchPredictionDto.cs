using System.Text.Json.Serialization;

namespace MiviDex.Web.Api.Dto.TwitchApiModels;

/// <summary>
/// A prediction as Twitch returns it.
/// </summary>
public class TwitchPredictionDto
{
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    [JsonPropertyName("title")]
    public string? Title { get; set; }

    [JsonPropertyName("winning_outcome_id")]
    public string? WinningOutcomeId { get; set; }

    [JsonPropertyName("outcomes")]
    public List<PredictionOutcome> Outcomes { get; set; } = [];

    /// <summary>
    /// Seconds the prediction takes entries.
    /// </summary>
    [JsonPropertyName("prediction_window")]
    public int PredictionWindow { get; set; }

    /// <summary>
    /// ACTIVE, LOCKED, RESOLVED or CANCELED.
    /// </summary>
    [JsonPropertyName("status")]
    public string? Status { get; set; }

    [JsonPropertyName("created_at")]
    public DateTime? CreatedAt { get; set; }

    [JsonPropertyName("ended_at")]
    public DateTime? EndedAt { get; set; }

    [JsonPropertyName("locked_at")]
    public DateTime? LockedAt { get; set; }
}
