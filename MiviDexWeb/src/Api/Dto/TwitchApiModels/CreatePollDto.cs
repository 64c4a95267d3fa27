using System.Text.Json.Serialization;

namespace MiviDex.Web.Api.Dto.TwitchApiModels;

public class CreatePollDto
{
    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    [JsonPropertyName("choices")]
    public List<PollChoiceRequest> Choices { get; set; } = [];

    /// <summary>
    /// Seconds the poll runs.
    /// </summary>
    [JsonPropertyName("duration")]
    public int Duration { get; set; }

    /// <summary>
    /// These snake_case names are the Twitch Helix request fields. Renaming one drops it from the
    /// request. ChannelPointsPerVote is always serialized.
    /// </summary>
    [JsonPropertyName("channel_points_voting_enabled")]
    public bool ChannelPointsVotingEnabled { get; set; }

    [JsonPropertyName("channel_points_per_vote")]
    public int ChannelPointsPerVote { get; set; }
}
