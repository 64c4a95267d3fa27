using System.Text.Json.Serialization;

namespace MiviDex.Web.Api.Dto.TwitchApiModels;

public class PredictionOutcome
{
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    [JsonPropertyName("title")]
    public string? Title { get; set; }

    /// <summary>
    /// Users and ChannelPoints are ints, and a missing field deserializes as 0.
    /// </summary>
    [JsonPropertyName("users")]
    public int Users { get; set; }

    [JsonPropertyName("channel_points")]
    public int ChannelPoints { get; set; }

    /// <summary>
    /// BLUE or PINK.
    /// </summary>
    [JsonPropertyName("color")]
    public string? Color { get; set; }
}
