/*
 * Contract for Twitch polls, predictions and chat votes: create each, end it, and read the active
 * one. A separate switch turns mock behaviour on or off for each of the three features.
 */
using MiviDex.Web.Api.Dto.TwitchApiModels;

namespace MiviDex.Web.Services;

public interface ITwitchApiService
{
    /// <summary>
    /// With no arguments, first is 20 and after is null.
    /// </summary>
    Task<TwitchPollDto> GetActivePollAsync(int first = 20, string? after = null);
    Task<TwitchPollDto> CreatePollAsync(CreatePollDto request);
    Task<TwitchPollDto> EndPollAsync(EndPollDto request);
    Task<TwitchPredictionDto> CreatePredictionAsync(CreatePredictionDto request);
    Task<TwitchPredictionDto> EndPredictionAsync(EndPredictionDto request);
    Task<TwitchPredictionDto> GetActivePredictionAsync();
    /// <summary>
    /// Options for a chat vote are a string-to-string dictionary; the active vote is read
    /// synchronously, unlike polls and predictions.
    /// </summary>
    Task StartChatVoteAsync(Dictionary<string, string> options);
    Task<ChatVoteResultDto> EndChatVoteAsync();
    ChatVoteResultDto GetActiveChatVote();
    void SetMockPollEnabled(bool enabled);
    void SetMockPredictionEnabled(bool enabled);
    void SetMockChatVoteEnabled(bool enabled);
}
