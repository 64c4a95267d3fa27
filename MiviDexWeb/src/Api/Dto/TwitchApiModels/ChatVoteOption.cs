namespace MiviDex.Web.Api.Dto.TwitchApiModels;

public class ChatVoteOption
{
    public string Label { get; set; } = string.Empty;
    /// <summary>
    /// Votes counts entries for Label. Label defaults to empty.
    /// </summary>
    public int Votes { get; set; }
}
