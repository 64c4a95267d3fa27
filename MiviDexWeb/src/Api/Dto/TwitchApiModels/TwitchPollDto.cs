using System.Text.Json.Serialization;

namespace MiviDex.Web.Api.Dto.TwitchApiModels;

/// <summary>
/// A poll as Twitch returns it.
/// </summary>
public class TwitchPollDto
{
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    [JsonPropertyName("title")]
    public string? Title { get; set; }

    [JsonPropertyName("choices")]
    public List<PollChoice> Choices { get; set; } = [];

    /// <summary>
    /// ACTIVE, COMPLETED, TERMINATED, ARCHIVED, MODERATED or INVALID.
    /// </summary>
    [JsonPropertyName("status")]
    public string? Status { get; set; }

    /// <summary>
    /// Seconds the poll runs.
    /// </summary>
    [JsonPropertyName("duration")]
    public int Duration { get; set; }

    [JsonPropertyName("started_at")]
    public DateTime? StartedAt { get; set; }

    [JsonPropertyName("ended_at")]
    public DateTime? EndedAt { get; set; }
}
