using System.Text.Json.Serialization;

namespace MiviDex.Web.Api.Dto.TwitchApiModels;

/// <summary>
/// The body of Twitch's create-poll call.
/// </summary>
public class CreatePollRequest : CreatePollDto
{
    [JsonPropertyName("broadcaster_id")]
    public string? BroadcasterId { get; set; }
}
