using System.Text.Json.Serialization;

namespace MiviDex.Web.Api.Dto.TwitchApiModels;

/// <summary>
/// The body of Twitch's end-poll call.
/// </summary>
public class EndPollRequest : EndPollDto
{
    [JsonPropertyName("broadcaster_id")]
    public string? BroadcasterId { get; set; }
}
