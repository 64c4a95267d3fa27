/*
 * Tracks Twitch stream viewer statistics and runs chat votes. Once app credentials are valid,
 * either at startup or when login completes, it polls the Helix streams endpoint every five
 * minutes. While the stream is live it adds up viewer counts. When a poll finds no live stream, it
 * posts the average viewers, peak viewers and duration to the backend and resets the totals.
 * Separately, StartVote connects a chat client as the broadcaster and counts at most one vote per
 * user ID for messages that match a keyword; StopVoteAsync detaches the handler and disconnects.
 */
using System.Collections.Concurrent;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Services.Login;
using MiviDex.Web.Api.Dto.TwitchApiModels;
using MiviDex.Web.Config;
using MiviDex.Web.Services;
using MiviDex.Web.Services.Login;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Timers;
using TwitchLib.Client;
using TwitchLib.Client.Enums;
using TwitchLib.Client.Events;
using TwitchLib.Client.Models;
using TwitchLib.Communication.Clients;
using Timer = System.Timers.Timer;

namespace MiviDex.Host.Services;

public class TwitchWebSocketService : IHostedService
{
    // ── Vote state ─────────────────────────────────────────────
    private TwitchClient? _client;
    private bool _isVoteActive;
    /// <summary>
    /// Keys are lower-cased and trimmed in StartVote so that OnMessageReceived can match chat text
    /// with one lookup. Several keywords may map to the same label, and results are counted per
    /// label, not per keyword.
    /// </summary>
    private Dictionary<string, string> _voteOptions = new();   // keyword → label
    /// <summary>
    /// Vote counts per label, updated from chat callbacks while callers read it through Results.
    /// </summary>
    private readonly ConcurrentDictionary<string, int> _results = new();
    /// <summary>
    /// User IDs that have already voted in the current vote. HashSet is not thread-safe, so every
    /// access goes through lock(_voters).
    /// </summary>
    private readonly HashSet<string> _voters = new();

    // ── Watch-session state ────────────────────────────────────
    private Timer? _pollingTimer;
    private readonly HttpClient _httpClient = new();
    /// <summary>
    /// 300,000 ms, or five minutes. It is also used to turn a count of live polls into session
    /// minutes.
    /// </summary>
    private readonly int _pollingInterval = 5 * 60 * 1000;
    /// <summary>
    /// Running totals for the current live session: the number of live polls, the sum of their
    /// viewer counts and the highest count seen. ResetStreamMetrics zeroes all three.
    /// </summary>
    private int _pollingNumber;
    private int _accumulatedViewers;
    private int _peakViewers;

    public TwitchWebSocketService(
        ITwitchAuthService twitchAuthService,
        ApiGatewayService apiGatewayService,
        CredentialsConfig credentialsConfig,
        ILogger<TwitchWebSocketService> logger,
        ILoginService loginService,
        TwitchConfig twitchConfig
    )
    {
        _twitchConfig = twitchConfig;
        _twitchAuthService = twitchAuthService;
        _apiGatewayService = apiGatewayService;
        _credentialsConfig = credentialsConfig;
        _logger = logger;
        _loginService = loginService;
        _monitoringLock = new();
    }

    // expose vote active state to UI
    public bool IsVoteActive => _isVoteActive;
    /// <summary>
    /// Returns the field itself, so callers see counts change while a vote is running.
    /// </summary>
    public ConcurrentDictionary<string, int> Results => _results;

    // ══════════════════════════════════════════════════════════
    //  STREAM MONITORING  (polls Helix, no WebSocket)
    // ══════════════════════════════════════════════════════════

    private void StartMonitoringStream()
    {
        // The check-and-set under the lock lets both StartAsync and the login event call this,
        // while only the first call creates the timer.
        using (_monitoringLock.EnterScope())
        {
            if (_isMonitoringStarted)
            {
                return;
            }

            _isMonitoringStarted = true;
        }

        _logger.LogInformation(
            "Starting Twitch stream monitoring after app login");
        // AutoReset keeps Elapsed firing every interval until StopAsync stops and disposes the
        // timer.
        _pollingTimer = new Timer(_pollingInterval);
        _pollingTimer.Elapsed += OnPollingTimerElapsed;
        _pollingTimer.AutoReset = true;
        _pollingTimer.Enabled = true;

        // Runs the first poll right away instead of waiting a full interval; PollStreamInfo
        // catches its own exceptions, so the discarded task does not fault unobserved.
        _ = Task.Run(PollStreamInfo);
    }

    /// <summary>
    /// async void is required for the Elapsed event handler, so the try/catch keeps exceptions from
    /// escaping it.
    /// </summary>
    private async void OnPollingTimerElapsed(object? sender, ElapsedEventArgs e)
    {
        try
        {
            await PollStreamInfo();
        }
        catch (Exception exception)
        {
            _logger.LogWarning(
                exception,
                "Unhandled exception while polling Twitch stream info");
        }
    }

    private void OnLoginAuthCompleted(object? sender, CredentialsConfig credentials)
    {
        StartMonitoringStream();
    }

    private async Task PollStreamInfo()
    {
        try
        {
            var connectedStatus = await _twitchAuthService.GetConnectedStatus();
            // A null status counts as disconnected. Returning here leaves the session totals
            // untouched, so a disconnected poll neither adds a sample nor ends the session.
            if (!(connectedStatus?.Connected ?? false))
            {
                return;
            }

            var accessToken = await _twitchAuthService.GetAuthToken();
            var userId = await _twitchAuthService.GetBroadcasterId();
            var clientId = await _twitchAuthService.GetClientId();

            using var request = new HttpRequestMessage(HttpMethod.Get,
                $"{_twitchConfig.HelixUrl}/streams?user_id={userId}");
            request.Headers.Add("Authorization", $"Bearer {accessToken}");
            request.Headers.Add("Client-Id", clientId);

            var response = await _httpClient.SendAsync(request);
            // A failed request is only logged at debug level and changes no metrics, so a single
            // bad poll does not end the session.
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogDebug(
                    "Twitch stream polling returned status code {StatusCode}",
                    response.StatusCode);
                return;
            }

            var jsonResponse = await response.Content.ReadAsStringAsync();
            // Deserialize returns null for a JSON null body, and UpdateLocalStreamState ignores a
            // null response.
            var stream = JsonSerializer.Deserialize<TwitchStreamResponse>(jsonResponse);
            await UpdateLocalStreamState(stream);
        }
        catch (OperationCanceledException)
        {
            _logger.LogDebug("Twitch stream polling was cancelled");
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Failed to poll Twitch stream info");
        }
    }

    #region stream monitoring state

    private readonly ITwitchAuthService _twitchAuthService;
    private readonly ApiGatewayService _apiGatewayService;
    private readonly CredentialsConfig _credentialsConfig;
    private readonly ILogger<TwitchWebSocketService> _logger;
    private readonly ILoginService _loginService;
    private readonly Lock _monitoringLock;
    private readonly TwitchConfig _twitchConfig;
    private bool _isMonitoringStarted;

    #endregion

    // Matches the Helix JSON structure
    public class TwitchStreamResponse
    {
        /// <summary>
        /// An empty data list is how UpdateLocalStreamState recognises that the stream is offline.
        /// </summary>
        [JsonPropertyName("data")] public List<TwitchStreamData> Data { get; set; } = new();
    }

    public class TwitchStreamData
    {
        [JsonPropertyName("id")] public string Id { get; set; } = string.Empty;
        [JsonPropertyName("user_id")] public string UserId { get; set; } = string.Empty;
        [JsonPropertyName("user_login")] public string UserLogin { get; set; } = string.Empty;
        [JsonPropertyName("user_name")] public string UserName { get; set; } = string.Empty;
        [JsonPropertyName("game_id")] public string GameId { get; set; } = string.Empty;
        [JsonPropertyName("game_name")] public string GameName { get; set; } = string.Empty;
        [JsonPropertyName("type")] public string Type { get; set; } = string.Empty;
        [JsonPropertyName("title")] public string Title { get; set; } = string.Empty;
        [JsonPropertyName("viewer_count")] public int ViewerCount { get; set; }
        [JsonPropertyName("started_at")] public DateTime StartedAt { get; set; }
        [JsonPropertyName("language")] public string Language { get; set; } = string.Empty;
        [JsonPropertyName("thumbnail_url")] public string ThumbnailUrl { get; set; } = string.Empty;
        [JsonPropertyName("is_mature")] public bool IsMature { get; set; }
    }

    /// <summary>
    /// Each live poll adds one sample, and a poll with no data closes the session. Example: polls
    /// of 100, 150 and 110 give _pollingNumber 3, accumulated 360 and peak 150; the next empty poll
    /// yields an average of 120 and a duration of 3 * 300000 / 1000 / 60 = 15 minutes.
    /// </summary>
    private async Task UpdateLocalStreamState(TwitchStreamResponse? stream)
    {
        if (stream is null)
        {
            return;
        }

        if (stream.Data.Count > 0)
        {
            _pollingNumber++;
            // Only the first entry is used, since the request filters by a single user_id.
            _accumulatedViewers += stream.Data[0].ViewerCount;

            if (stream.Data[0].ViewerCount > _peakViewers)
            {
                _peakViewers = stream.Data[0].ViewerCount;
            }
        }
        else
        {
            // Stream finished — calculate averages and post to backend
            var finalAverage = _pollingNumber > 0 ? _accumulatedViewers / _pollingNumber : 0;
            var durationMinutes = _pollingNumber * _pollingInterval / 1000 / 60;

            // Post the session since it had actual data
            if (finalAverage != 0 && _peakViewers != 0)
            {
                if (!_credentialsConfig.IsValid())
                {
                    _logger.LogInformation(
                        "Skipping Twitch stream session upload because app credentials are not valid yet");
                }
                else
                {
                    try
                    {
                        await _apiGatewayService.PostTwitchStreamSession(
                            finalAverage,
                            _peakViewers,
                            durationMinutes,
                            CancellationToken.None);
                    }
                    catch (Amazon.CognitoIdentity.Model.NotAuthorizedException exception)
                    {
                        _logger.LogWarning(
                            exception,
                            "Skipping Twitch stream session upload because AWS credentials are not authorized");
                    }
                    catch (Exception exception)
                    {
                        _logger.LogWarning(
                            exception,
                            "Failed to upload Twitch stream session");
                    }
                }
            }

            // Reset to 0 for the next stream session
            ResetStreamMetrics();
        }
    }

    private void ResetStreamMetrics()
    {
        _pollingNumber = 0;
        _accumulatedViewers = 0;
        _peakViewers = 0;
    }

    // ══════════════════════════════════════════════════════════
    //  VOTE
    // ══════════════════════════════════════════════════════════

    public async Task StartVote(Dictionary<string, string> options)
    {
        var accessToken = await _twitchAuthService.GetAuthToken();
        var currentBroadcasterUsername = await _twitchAuthService.GetBroadcasterUsername();

        var credentials = new ConnectionCredentials(
            twitchUsername: currentBroadcasterUsername,   // the broadcaster
            twitchOAuth: accessToken
        );

        // A new client is created on every call, and _client then refers to it for StopVoteAsync.
        _client = new TwitchClient(new WebSocketClient(_twitchConfig.ChatUrl));
        _client.Initialize(credentials, currentBroadcasterUsername);

        // The handler is attached before connecting, but _isVoteActive stays false until the
        // options below are ready, so messages that arrive early are ignored.
        _client.OnMessageReceived += OnMessageReceived;
        await _client.ConnectAsync();

        // ToDictionary throws if two keys become equal after normalising, for example "A" and "a
        // ".
        _voteOptions = options.ToDictionary(k => k.Key.ToLower().Trim(), v => v.Value);
        _results.Clear();
        _voters.Clear();
        // Distinct is needed because several keywords can share a label. Seeding every label with
        // 0 makes options with no votes still appear in the results.
        foreach (var label in _voteOptions.Values.Distinct())
        {
            _results[label] = 0;
        }

        _isVoteActive = true;
    }

    private Task OnMessageReceived(object? sender, OnMessageReceivedArgs e)
    {
        if (!_isVoteActive)
        {
            return Task.CompletedTask;
        }

        var msg = e.ChatMessage.Message.ToLower().Trim();

        if (!_voteOptions.TryGetValue(msg, out var label))
        {
            return Task.CompletedTask;
        }

        // The lock makes the duplicate-voter check and the increment one atomic step across
        // concurrent callbacks.
        lock (_voters)
        {
            // One vote per user
            if (!_voters.Add(e.ChatMessage.UserId))
            {
                return Task.CompletedTask;
            }

            _results.AddOrUpdate(label, 1, (_, old) => old + 1);
        }

        return Task.CompletedTask;
    }

    public ChatVoteResultDto? GetCurrentVotesAsync()
    {
        // Returns null only before any vote has started. After StopVoteAsync the options and
        // counts remain, so the final results are reported with Active set to false.
        if (_voteOptions.Count < 1)
        {
            return null;
        }

        return new ChatVoteResultDto()
        {
            Active = IsVoteActive,
            Options = _results.Select(r => new ChatVoteOption()
            {
                Label = r.Key,
                Votes = r.Value
            }).ToList(),
        };
    }

    public async Task StopVoteAsync()
    {
        if (_client is null)
        {
            return;
        }

        // Detaching the handler first means no message is counted during disconnect. Results are
        // kept until the next StartVote clears them.
        _client.OnMessageReceived -= OnMessageReceived;
        _isVoteActive = false;
        await _client.DisconnectAsync();
    }

    // ══════════════════════════════════════════════════════════
    //  IHostedService
    // ══════════════════════════════════════════════════════════

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Subscribing covers a login that happens later; if credentials are already valid,
        // monitoring starts now, and the guard in StartMonitoringStream stops a second start.
        _loginService.OnLoginAuthCompleted += OnLoginAuthCompleted;

        if (_credentialsConfig.IsValid())
        {
            StartMonitoringStream();
        }

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _loginService.OnLoginAuthCompleted -= OnLoginAuthCompleted;
        // _isMonitoringStarted is not reset here, so later login events will not create a new
        // timer.
        _pollingTimer?.Stop();
        if (_pollingTimer != null)
        {
            _pollingTimer!.Elapsed -= OnPollingTimerElapsed;
        }
        _pollingTimer?.Dispose();
        _pollingTimer = null;
        return Task.CompletedTask;
    }
}
