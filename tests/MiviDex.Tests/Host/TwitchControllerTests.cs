using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Auth.Config;
using MiviDex.Host.Services;
using MiviDex.Web.Api.Dto.TwitchApiModels;
using MiviDex.Web.Controllers;

namespace MiviDex.Tests.Host;

/// <summary>
/// /api/twitch through TwitchController and the host's Twitch services, against Twitch on loopback.
/// </summary>
public sealed class TwitchControllerTests : IAsyncLifetime
{
    private LoopbackTwitch _twitch = null!;
    private TwitchController _controller = null!;
    private TwitchApiService _api = null!;

    public async Task InitializeAsync()
    {
        _twitch = await LoopbackTwitch.StartAsync();
        var credentials = new CredentialsConfig
        {
            TwitchClientId = "client-1",
            TwitchAuthToken = new TwitchAuthToken
            {
                AccessToken = "token-1",
                BroadcasterId = "broadcaster-1",
                DisplayName = "Streamer",
                ValidUntil = DateTime.UtcNow.AddHours(1)
            }
        };
        var auth = new TwitchAuthService(credentials, _twitch.Config, NullLogger<TwitchAuthService>.Instance);
        // The gateway and the login service serve only the viewer-count sampling, which these
        // tests do not start.
        var chat = new TwitchWebSocketService(auth, null!, credentials, NullLogger<TwitchWebSocketService>.Instance, null!,
            _twitch.Config);
        _api = new TwitchApiService(auth, chat, _twitch.Config, NullLogger<TwitchApiService>.Instance);
        _controller = new TwitchController(_api, NullLogger<TwitchController>.Instance);
    }

    public async Task DisposeAsync() => await _twitch.DisposeAsync();

    [Fact]
    public async Task CreatedPollIsAnsweredWithThePollTwitchReturned()
    {
        var created = await _controller.CreatePoll(new CreatePollDto
        {
            Title = "Who wins?",
            Choices = [new PollChoiceRequest { Title = "Blue" }, new PollChoiceRequest { Title = "Red" }],
            Duration = 60
        });
        Assert.IsType<OkResult>(created);
        // The poll is created for the broadcaster id of the stored token.
        Assert.Equal("broadcaster-1", _twitch.CreatePollBody!["broadcaster_id"]!.GetValue<string>());

        // The votes are changed on the poll stored at the loopback after creation, so the active
        // poll must be read back from Twitch, not echoed from the request.
        _twitch.Poll!["choices"]![0]!["votes"] = 5;
        var active = Assert.IsType<OkObjectResult>(await _controller.GetActivePoll());

        var poll = Assert.IsType<TwitchPollDto>(active.Value);
        Assert.Equal("poll-42", poll.Id);
        Assert.Equal("Who wins?", poll.Title);
        Assert.Equal([("Blue", 5), ("Red", 0)], poll.Choices.Select(c => (c.Title, c.Votes)));
        Assert.All(_twitch.Authorizations, header => Assert.Equal("Bearer token-1", header));
    }

    [Fact]
    public async Task PredictionRefusedForChannelPointsAnswersWithItsCode()
    {
        _twitch.PredictionAnswer = (400, """{"status":400,"message":"channel points not enabled for this channel"}""");

        var result = await _controller.CreatePrediction(new CreatePredictionDto
        {
            Title = "Baron?",
            Outcomes = [new PredictionOutcomeRequest { Title = "Yes" }, new PredictionOutcomeRequest { Title = "No" }],
            PredictionWindow = 60
        });

        // Twitch's 400 message is turned into a fixed code for the client to match.
        Assert.Equal("TWITCH_CHANNEL_POINTS_NOT_ENABLED", Assert.IsType<BadRequestObjectResult>(result).Value);
    }

    [Fact]
    public async Task ChatVoteCountsOneVotePerChatUser()
    {
        await _controller.StartChatVote(new StartChatVoteDto
        {
            Choices = new() { ["!blue"] = "Blue", ["!b"] = "Blue", ["!red"] = "Red" }
        });
        // Chat lines sent before the JOIN would not be read in the channel.
        await _twitch.Joined.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Contains("PASS oauth:token-1", _twitch.ChatLines);
        // The channel name is the display name in lower case.
        Assert.Contains("JOIN #streamer", _twitch.ChatLines);

        // Expected result: ann's second message is ignored because a user's first vote stands, so
        // Red has only cid. Bob's " !B " still counts for Blue despite the case and spaces. Dan's
        // "hello" is no command. That gives Blue 3 (ann, bob, eve) and Red 1.
        await _twitch.SendChatAsync("streamer",
            ("1", "ann", "!blue"),
            ("2", "bob", " !B "),
            ("1", "ann", "!red"),
            ("3", "cid", "!red"),
            ("4", "dan", "hello"),
            ("5", "eve", "!blue"));
        // Messages are handled in order, so once the last one counts, all of them have been seen.
        var deadline = DateTime.UtcNow.AddSeconds(5);
        // Blue reaching 3 means eve's message, the last one, has been handled.
        while (Votes(_api.GetActiveChatVote()!).GetValueOrDefault("Blue") < 3 && DateTime.UtcNow < deadline)
        {
            await Task.Delay(20);
        }

        Assert.IsType<OkResult>(await _controller.EndChatVote());

        var result = _api.GetActiveChatVote()!;
        // After ending, the result stays readable, only marked inactive.
        Assert.False(result.Active);
        Assert.Equal(new Dictionary<string, int> { ["Blue"] = 3, ["Red"] = 1 }, Votes(result));
    }

    private static Dictionary<string, int> Votes(ChatVoteResultDto result) =>
        result.Options.ToDictionary(o => o.Label, o => o.Votes);
}
