using System.Text.Json.Serialization;

namespace MiviDex.Web.Api.Dto.TwitchApiModels;

public class EndPollDto
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// TERMINATED ends the poll and keeps it visible; ARCHIVED ends and hides it.
    /// </summary>
    [JsonPropertyName("status")]
    public string Status { get; set; } = "TERMINATED";
}
