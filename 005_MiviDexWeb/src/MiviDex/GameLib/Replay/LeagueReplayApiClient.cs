using System.Net.Http.Json;
using System.Text.Json;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Replay.Data;
using Microsoft.Extensions.Logging;

namespace MiviDex.GameLib.Replay;

/// <summary>
/// The game's local replay API (playback and render), at the address the in-game settings name.
/// While no game answers, reads give the empty playback (length 0) and changes are dropped.
/// </summary>
public sealed class LeagueReplayApiClient : IReplayPlaybackEndpoint, IReplayRenderEndpoint, IDisposable
{
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
    private readonly HttpClient _http;
    private readonly ILogger<LeagueReplayApiClient> _logger;

    public LeagueReplayApiClient(IngameConfigFile config, ILogger<LeagueReplayApiClient> logger)
    {
        _logger = logger;
        // The game serves its API with a certificate of its own; it is taken from this machine only.
        _http = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (request, _, _, errors) =>
                errors == System.Net.Security.SslPolicyErrors.None || request.RequestUri?.IsLoopback == true
        })
        {
            BaseAddress = new Uri(config.ReplayApiAddress),
            Timeout = TimeSpan.FromSeconds(2)
        };
    }

    public float Time
    {
        get => ReadPlayback().Time;
        set => WritePlayback(new { time = value });
    }

    public float Length => ReadPlayback().Length;

    public bool Paused
    {
        get => ReadPlayback().Paused;
        set => WritePlayback(new { paused = value });
    }

    public bool Seeking => ReadPlayback().Seeking;

    public float Speed
    {
        get => ReadPlayback().Speed;
        set => WritePlayback(new { speed = value });
    }

    public async Task<bool> SetInterfaceVisibilityAsync(IReadOnlyDictionary<string, bool> visibility, CancellationToken cancellationToken)
    {
        try
        {
            using var response = await _http.PostAsJsonAsync("replay/render", visibility, JsonOptions, cancellationToken);
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            _logger.LogDebug(ex, "The game's replay API did not take the interface visibility");
            return false;
        }
    }

    private PlaybackState ReadPlayback()
    {
        try
        {
            return _http.GetFromJsonAsync<PlaybackState>("replay/playback", JsonOptions).GetAwaiter().GetResult() ?? new PlaybackState();
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException)
        {
            _logger.LogDebug(ex, "The game's replay API did not answer");
            return new PlaybackState();
        }
    }

    private void WritePlayback(object change)
    {
        try
        {
            using var response = _http.PostAsJsonAsync("replay/playback", change, JsonOptions).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
                _logger.LogDebug("The game's replay API refused a playback change ({Status})", response.StatusCode);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            _logger.LogDebug(ex, "The game's replay API did not take a playback change");
        }
    }

    public void Dispose() => _http.Dispose();

    private sealed class PlaybackState
    {
        public float Time { get; set; }
        public float Length { get; set; }
        public bool Paused { get; set; }
        public bool Seeking { get; set; }
        public float Speed { get; set; } = 1f;
    }
}
