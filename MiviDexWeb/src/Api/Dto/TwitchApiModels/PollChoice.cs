using System.Text.Json.Serialization;

namespace MiviDex.Web.Api.Dto.TwitchApiModels;

public class PollChoice
{
    /// <summary>
    /// Id and Title are nullable, and an absent votes field reads as 0.
    /// </summary>
    [JsonPropertyName("id")]
    public string? Id { get; set; }

    [JsonPropertyName("title")]
    public string? Title { get; set; }

    [JsonPropertyName("votes")]
    public int Votes { get; set; }
}
