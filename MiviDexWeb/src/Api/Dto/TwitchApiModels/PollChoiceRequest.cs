using System.Text.Json.Serialization;

namespace MiviDex.Web.Api.Dto.TwitchApiModels;

/// <summary>
/// A choice of a poll being created; Twitch takes only its title.
/// </summary>
public class PollChoiceRequest
{
    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;
}
