/*
 * Wraps the Twitch Helix poll and prediction endpoints, plus a chat vote run by the websocket
 * service, behind one service that can also return fixed mock data. Create calls store the
 * returned poll or prediction in an instance field. Get calls only contact Twitch while such a
 * record exists; they refresh it while the item is still running and clear it once a successful
 * response shows another status or no item. End calls clear the record after a successful request.
 * Every HTTP call builds its own client carrying the client id and bearer token supplied by the
 * auth service.
 */
using MiviDex.Web.Api.Dto.TwitchApiModels;
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using MiviDex.Web.Config;
using MiviDex.Web.Services;
using MiviDex.Web.Services.Login;
using Microsoft.Extensions.Logging;

namespace MiviDex.Host.Services;

/// <summary>
/// The config parameter is used directly through primary-constructor capture, while the other
/// dependencies are copied into fields.
/// </summary>
public class TwitchApiService(ITwitchAuthService twitchAuthService, TwitchWebSocketService twitchWebSocketService, TwitchConfig twitchConfig, ILogger<TwitchApiService> logger) : ITwitchApiService
{
    private readonly ITwitchAuthService _twitchAuthService = twitchAuthService;
    private readonly TwitchWebSocketService _twitchWebSocketService = twitchWebSocketService;
    private readonly ILogger<TwitchApiService> _logger = logger;

    /// <summary>
    /// GET, POST and PATCH all use the same path; the query string or request body picks the item.
    /// </summary>
    private string PollsUrl => $"{twitchConfig.HelixUrl}/polls";
    private string PredictionsUrl => $"{twitchConfig.HelixUrl}/predictions";

    /// <summary>
    /// These records are the only tracking state; a null record makes the Get methods return null
    /// without sending a request.
    /// </summary>
    private TwitchPollDto? activePoll;
    private TwitchPredictionDto? activePrediction;
    private bool _mockPollEnabled;
    private bool _mockPredictionEnabled;
    private bool _mockChatVoteEnabled;

    /// <summary>
    /// Mock objects are static and returned by reference, so every instance and caller shares the
    /// same object and sees any change made to it.
    /// </summary>
    private static readonly TwitchPollDto MockPoll = new()
    {
        Id = "mock-poll",
        Title = "Which team wins the next teamfight?",
        Status = "ACTIVE",
        Duration = 3600,
        StartedAt = DateTime.UtcNow,
        Choices =
        [
            new PollChoice { Id = "1", Title = "Blue Team", Votes = 1234 },
            new PollChoice { Id = "2", Title = "Red Team", Votes = 987 },
            new PollChoice { Id = "3", Title = "It's a draw", Votes = 456 },
            new PollChoice { Id = "4", Title = "No contest", Votes = 238 }
        ]
    };

    private static readonly TwitchPredictionDto MockPrediction = new()
    {
        Id = "mock-prediction",
        Title = "Will Blue team secure Baron?",
        Status = "ACTIVE",
        PredictionWindow = 3600,
        CreatedAt = DateTime.UtcNow,
        Outcomes =
        [
            new PredictionOutcome { Id = "1", Title = "Yes", Users = 89, ChannelPoints = 45000, Color = "BLUE" },
            new PredictionOutcome { Id = "2", Title = "No", Users = 72, ChannelPoints = 38500, Color = "PINK" }
        ]
    };

    private static readonly ChatVoteResultDto MockChatVote = new()
    {
        Active = true,
        Options =
        [
            new ChatVoteOption { Label = "A", Votes = 42 },
            new ChatVoteOption { Label = "B", Votes = 31 }
        ]
    };

    public async Task<TwitchPollDto> GetActivePollAsync(int first = 20, string? after = null)
    {
        // Mock mode wins over real tracking. Resetting StartedAt to now keeps the 3600-second
        // duration from ever looking elapsed.
        if (_mockPollEnabled)
        {
            MockPoll.StartedAt = DateTime.UtcNow;
            return MockPoll;
        }

        if (activePoll == null)
        {
            return null;
        }

        using var client = await CreateConfiguredClient();
        var broadcasterId = await _twitchAuthService.GetBroadcasterId();

        // Example: broadcaster 123 and tracked id abc give
        // "{HelixUrl}/polls?broadcaster_id=123&first=20&id=abc"; a non-empty after adds
        // "&after=..." for paging.
        var url = $"{PollsUrl}?broadcaster_id={broadcasterId}&first={first}";

        // The id is empty when CreatePollAsync stored a blank DTO because Twitch returned no data;
        // the query then lists the broadcaster's polls unfiltered, and the first entry decides the
        // outcome.
        if (!string.IsNullOrEmpty(activePoll.Id))
        {
            url += $"&id={activePoll.Id}";
        }

        if (!string.IsNullOrEmpty(after))
        {
            url += $"&after={after}";
        }

        var response = await client.GetAsync(url);

        // An HTTP failure returns null but keeps the tracked poll, so the next call tries again.
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }

        var json = await response.Content.ReadFromJsonAsync<TwitchResponse<TwitchPollDto>>();
        // Empty data or any status other than ACTIVE clears tracking and returns null, so unlike
        // predictions the final poll state is not handed back.
        if ((json?.Data?.FirstOrDefault()?.Status ?? string.Empty) != "ACTIVE")
        {
            activePoll = null;
            return null;
        }

        // The fresh copy replaces the tracked one, so later calls query with the latest id.
        activePoll = json?.Data?.FirstOrDefault() ?? null;

        return json?.Data?.FirstOrDefault() ?? null;
    }
    public async Task<TwitchPollDto> CreatePollAsync(CreatePollDto request)
    {
        using var client = await CreateConfiguredClient();
        var broadcasterId = await _twitchAuthService.GetBroadcasterId();

        var twitchApiRequest = new CreatePollRequest
        {
            BroadcasterId = broadcasterId,
            Title = request.Title,
            Choices = request.Choices,
            Duration = request.Duration,
            ChannelPointsVotingEnabled = request.ChannelPointsVotingEnabled,
            ChannelPointsPerVote = request.ChannelPointsPerVote
        };

        var response = await client.PostAsJsonAsync(PollsUrl, twitchApiRequest);

        if (!response.IsSuccessStatusCode)
        {
            var error = await response.Content.ReadAsStringAsync();
            // The raw response body goes into the exception message, and tracking is left
            // unchanged.
            throw new Exception($"Failed to create poll: {error}");
        }

        var json = await response.Content.ReadFromJsonAsync<TwitchResponse<TwitchPollDto>>();
        // When the response has no data, a blank DTO is tracked so that GetActivePollAsync still
        // queries Twitch rather than returning null straight away.
        activePoll = json?.Data?.FirstOrDefault() ?? new TwitchPollDto();
        return activePoll;
    }

    public async Task<TwitchPollDto> EndPollAsync(EndPollDto request)
    {
        using var client = await CreateConfiguredClient();
        var broadcasterId = await _twitchAuthService.GetBroadcasterId();

        var twitchApiRequest = new EndPollRequest
        {
            BroadcasterId = broadcasterId,
            Id = request.Id,
            Status = request.Status
        };

        var response = await client.PatchAsJsonAsync(PollsUrl, twitchApiRequest);

        if (!response.IsSuccessStatusCode)
        {
            var error = await response.Content.ReadAsStringAsync();
            throw new Exception($"Failed to end poll: {error}");
        }

        var json = await response.Content.ReadFromJsonAsync<TwitchResponse<TwitchPollDto>>();
        // Tracking is cleared only after a successful PATCH; a failure throws first and keeps the
        // poll tracked.
        activePoll = null;
        return json?.Data?.FirstOrDefault();
    }

    public async Task<TwitchPredictionDto> CreatePredictionAsync(CreatePredictionDto request)
    {
        _logger.LogInformation("Creating Twitch prediction: {Title}", request.Title);
        using var client = await CreateConfiguredClient();
        var broadcasterId = await _twitchAuthService.GetBroadcasterId();

        var twitchApiRequest = new CreatePredictionRequest
        {
            BroadcasterId = broadcasterId,
            Title = request.Title,
            Outcomes = request.Outcomes,
            PredictionWindow = request.PredictionWindow
        };

        var response = await client.PostAsJsonAsync(PredictionsUrl, twitchApiRequest);

        if (!response.IsSuccessStatusCode)
        {
            var error = await response.Content.ReadAsStringAsync();
            // Errors pass through GetCreatePredictionErrorMessage, which can replace Twitch's text
            // with a fixed code.
            throw new Exception(GetCreatePredictionErrorMessage(error));
        }

        var json = await response.Content.ReadFromJsonAsync<TwitchResponse<TwitchPredictionDto>>();
        // Unlike CreatePollAsync, a response without data leaves nothing tracked, so
        // GetActivePredictionAsync will return null at once.
        activePrediction = json?.Data?.FirstOrDefault() ?? null;
        return activePrediction;
    }

    public async Task<TwitchPredictionDto> EndPredictionAsync(EndPredictionDto request)
    {
        using var client = await CreateConfiguredClient();
        var broadcasterId = await _twitchAuthService.GetBroadcasterId();

        var twitchApiRequest = new EndPredictionRequest
        {
            BroadcasterId = broadcasterId,
            Id = request.Id,
            Status = request.Status,
            WinningOutcomeId = request.WinningOutcomeId
        };

        var response = await client.PatchAsJsonAsync(PredictionsUrl, twitchApiRequest);

        if (!response.IsSuccessStatusCode)
        {
            var error = await response.Content.ReadAsStringAsync();
            throw new Exception($"Failed to end prediction: {error}");
        }

        var json = await response.Content.ReadFromJsonAsync<TwitchResponse<TwitchPredictionDto>>();
        activePrediction = null;
        return json?.Data?.FirstOrDefault();
    }

    public async Task<TwitchPredictionDto?> GetActivePredictionAsync()
    {
        if (_mockPredictionEnabled)
        {
            _logger.LogDebug("Returning mock prediction data");
            MockPrediction.CreatedAt = DateTime.UtcNow;
            return MockPrediction;
        }

        // Only fetch if we have a tracked prediction ID
        // Predictions must be created via LeagueBroadcast to be tracked
        var trackedPrediction = activePrediction;
        if (trackedPrediction == null)
        {
            _logger.LogTrace("GetActivePrediction called but no active prediction is tracked. Predictions must be created through LeagueBroadcast to be tracked.");
            return null;
        }

        _logger.LogDebug("Polling Twitch API for prediction {PredictionId} status", trackedPrediction.Id);

        using var client = await CreateConfiguredClient();
        var broadcasterId = await _twitchAuthService.GetBroadcasterId();

        // Query the specific prediction by ID
        var url = $"{PredictionsUrl}?broadcaster_id={broadcasterId}&id={trackedPrediction.Id}";

        var response = await client.GetAsync(url);

        if (response.IsSuccessStatusCode)
        {
            var json = await response.Content.ReadFromJsonAsync<TwitchResponse<TwitchPredictionDto>>();
            var prediction = json?.Data?.FirstOrDefault();

            // LOCKED still counts as running because the prediction has not been settled; any
            // other status or a missing item ends tracking.
            if (prediction == null || (prediction.Status != "ACTIVE" && prediction.Status != "LOCKED"))
            {
                _logger.LogDebug("Prediction {PredictionId} is no longer active (status: {Status}). Clearing tracked prediction.",
                    trackedPrediction.Id, prediction?.Status ?? "null");
                activePrediction = null;
                return prediction; // Return final state so listener can show result
            }

            _logger.LogTrace("Prediction {PredictionId} still active with status {Status}", prediction.Id, prediction.Status);
            // Storing the refreshed object keeps its latest status and totals for the next call.
            activePrediction = prediction;
            return prediction;
        }

        // A failed request keeps the tracked prediction, so a later poll can recover.
        _logger.LogWarning("Failed to poll prediction status from Twitch API. Status code: {StatusCode}", response.StatusCode);
        return null;
    }

    public async Task StartChatVoteAsync(Dictionary<string, string> options)
    {
        await _twitchWebSocketService.StartVote(options);
    }

    public async Task<ChatVoteResultDto?> EndChatVoteAsync()
    {
        await _twitchWebSocketService.StopVoteAsync();
        // The votes are read after the stop call has been awaited, so the returned counts are the
        // final tally.
        return _twitchWebSocketService.GetCurrentVotesAsync();
    }

    public ChatVoteResultDto? GetActiveChatVote()
    {
        // The mock flag affects only this read; EndChatVoteAsync always goes to the websocket
        // service.
        if (_mockChatVoteEnabled) return MockChatVote;
        return _twitchWebSocketService.GetCurrentVotesAsync();
    }

    public void SetMockPollEnabled(bool enabled)
    {
        _mockPollEnabled = enabled;
    }

    public void SetMockPredictionEnabled(bool enabled)
    {
        _mockPredictionEnabled = enabled;
    }

    public void SetMockChatVoteEnabled(bool enabled)
    {
        _mockChatVoteEnabled = enabled;
    }

    /// <summary>
    /// Each call creates a new client that the caller disposes with using. The id and token are
    /// fetched on every call, so each request carries whatever the auth service returns at that
    /// moment.
    /// </summary>
    private async Task<HttpClient> CreateConfiguredClient()
    {
        var client = new HttpClient();
        client.DefaultRequestHeaders.Add("Client-Id", await _twitchAuthService.GetClientId());
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await _twitchAuthService.GetAuthToken());
        return client;
    }

    private static string GetCreatePredictionErrorMessage(string error)
    {
        var message = ExtractTwitchErrorMessage(error);

        // A case-insensitive substring match turns this Twitch message into a fixed code the
        // caller can recognise; any other message gets a readable prefix.
        if (message.Contains("channel points not enabled", StringComparison.OrdinalIgnoreCase))
        {
            return "TWITCH_CHANNEL_POINTS_NOT_ENABLED";
        }

        return $"Failed to create prediction: {message}";
    }

    private static string ExtractTwitchErrorMessage(string error)
    {
        // An empty or whitespace body would give an unhelpful message, so a fixed explanation is
        // used instead.
        if (string.IsNullOrWhiteSpace(error))
        {
            return "Twitch did not return an error message.";
        }

        try
        {
            // A JSON body with a string "message" property yields just that text; for example
            // {"status":400,"message":"x"} gives "x". Any other JSON falls through and returns the
            // raw body.
            using var document = JsonDocument.Parse(error);
            if (document.RootElement.TryGetProperty("message", out var messageProperty) &&
                messageProperty.ValueKind == JsonValueKind.String)
            {
                return messageProperty.GetString() ?? error;
            }
        }
        catch (JsonException)
        {
            // A body that is not JSON, such as plain text or HTML, is returned unchanged.
            return error;
        }

        return error;
    }
}
