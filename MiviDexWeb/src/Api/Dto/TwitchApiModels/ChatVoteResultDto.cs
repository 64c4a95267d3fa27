namespace MiviDex.Web.Api.Dto.TwitchApiModels;

public class ChatVoteResultDto
{
    public bool Active { get; set; }
    /// <summary>
    /// Options starts as an empty list, including while Active is false.
    /// </summary>
    public List<ChatVoteOption> Options { get; set; } = [];
}
