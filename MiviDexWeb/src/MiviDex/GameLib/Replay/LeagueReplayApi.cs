using System.Net.Http.Json;
using System.Text.Json;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Replay.Data;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace MiviDex.GameLib.Replay;

/// <summary>
/// The game's local replay API (playback and render), at the address the in-game settings name.
/// While no game answers, reads give the empty playback (length 0) and changes are dropped.
/// </summary>
public sealed class LeagueReplayApi : IReplayPlaybackEndpoint, IReplayRenderEndpoint, IDisposable
{
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
    private readonly HttpClient _http;
    private readonly ILogger<LeagueReplayApi> _logger;

    public LeagueReplayApi(IngameConfigFile config, ILogger<LeagueReplayApi> logger)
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

    /// <summary>
    /// Serves the game's replay playback and interface rendering through the one LeagueReplayApi
    /// registered beside this call.
    /// </summary>
    public static void RegisterEndpoints(IServiceCollection services)
    {
        services.AddSingleton<IReplayPlaybackEndpoint>(sp => sp.GetRequiredService<LeagueReplayApi>());
        services.AddSingleton<IReplayRenderEndpoint>(sp => sp.GetRequiredService<LeagueReplayApi>());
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

    /// <summary>
    /// Hands the game a camera sequence to play on the replay clock, with the skybox placement kept
    /// beside it; null clears the sequence. False when the game did not take it.
    /// </summary>
    public async Task<bool> SetSequenceAsync(ExtendedSequence? sequence, CancellationToken cancellationToken = default)
    {
        try
        {
            using var response = await _http.PostAsJsonAsync("replay/sequence", (object?)sequence?.Sequence ?? new { }, JsonOptions, cancellationToken);
            if (!response.IsSuccessStatusCode || sequence is null)
                return response.IsSuccessStatusCode;
            using var skybox = await _http.PostAsJsonAsync("replay/render",
                new { skyboxRotation = sequence.SkyboxRotation, skyboxOffset = sequence.SkyboxOffset }, JsonOptions, cancellationToken);
            return skybox.IsSuccessStatusCode;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            _logger.LogDebug(ex, "The game's replay API did not take the camera sequence");
            return false;
        }
    }

    /// <summary>
    /// The game's live render state (camera, fog, depth of field, skybox) as its replay API answers
    /// it; null while no game answers.
    /// </summary>
    public async Task<JsonElement?> ReadRenderAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            return await _http.GetFromJsonAsync<JsonElement>("replay/render", JsonOptions, cancellationToken);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException)
        {
            _logger.LogDebug(ex, "The game's replay API did not answer the render state");
            return null;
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
