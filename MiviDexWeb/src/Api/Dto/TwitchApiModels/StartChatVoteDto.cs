namespace MiviDex.Web.Api.Dto.TwitchApiModels;

public class StartChatVoteDto
{
    /// <summary>
    /// Chat keyword to option label; several keywords may share a label.
    /// </summary>
    public Dictionary<string, string>? Choices { get; set; }
}
