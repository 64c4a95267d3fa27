using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using MiviDex.Common.Data;
using Microsoft.Extensions.Logging;

namespace MiviDex.GameLib.Pregame.Lcu;

/// <summary>
/// Reads the League client's local API at the address of LeagueClientConfig. Every read answers
/// null when the client is not configured or does not answer.
/// </summary>
public class LeagueClientApi : IDisposable
{
    private readonly LeagueClientConfig _config;
    private readonly ILogger<LeagueClientApi> _logger;
    private readonly HttpClient _http;

    public LeagueClientApi(LeagueClientConfig config, ILogger<LeagueClientApi> logger)
    {
        _config = config;
        _logger = logger;
        // The client serves its API with a self-signed certificate.
        var handler = new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator
        };
        _http = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(5) };
    }

    public bool IsConfigured => Uri.TryCreate(_config.Address, UriKind.Absolute, out _);

    public int PollIntervalMs => Math.Max(100, _config.PollIntervalMs);

    /// <summary>
    /// The gameflow phase, such as "Lobby" or "ChampSelect".
    /// </summary>
    public async Task<string?> GetGameflowPhaseAsync(CancellationToken ct = default)
    {
        var json = await GetJsonAsync("/lol-gameflow/v1/gameflow-phase", ct);
        return json is { ValueKind: JsonValueKind.String } phase ? phase.GetString() : null;
    }

    /// <summary>
    /// The champion select session, null outside champion select.
    /// </summary>
    public Task<JsonElement?> GetChampSelectSessionAsync(CancellationToken ct = default) =>
        GetJsonAsync("/lol-champ-select/v1/session", ct);

    /// <summary>
    /// The client's list of champions by id (negative ids such as "None" are left out).
    /// </summary>
    public async Task<Dictionary<int, SimpleChampionData>?> GetChampionsAsync(CancellationToken ct = default)
    {
        var json = await GetJsonAsync("/lol-game-data/assets/v1/champion-summary.json", ct);
        if (json is not { ValueKind: JsonValueKind.Array } list)
        {
            return null;
        }

        var champions = new Dictionary<int, SimpleChampionData>();
        foreach (var entry in list.EnumerateArray())
        {
            if (!entry.TryGetProperty("id", out var id) || id.GetInt32() <= 0)
            {
                continue;
            }
            champions[id.GetInt32()] = new SimpleChampionData
            {
                Id = id.GetInt32(),
                Alias = entry.TryGetProperty("alias", out var alias) ? alias.GetString() ?? "" : "",
                Name = entry.TryGetProperty("name", out var name) ? name.GetString() ?? "" : ""
            };
        }
        return champions;
    }

    private async Task<JsonElement?> GetJsonAsync(string path, CancellationToken ct)
    {
        if (!Uri.TryCreate(_config.Address, UriKind.Absolute, out var baseUri))
        {
            return null;
        }

        using var request = new HttpRequestMessage(HttpMethod.Get, new Uri(baseUri, path));
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
            Convert.ToBase64String(Encoding.ASCII.GetBytes($"riot:{_config.Password}")));

        try
        {
            using var response = await _http.SendAsync(request, ct);
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }
            await using var stream = await response.Content.ReadAsStreamAsync(ct);
            using var doc = await JsonDocument.ParseAsync(stream, cancellationToken: ct);
            return doc.RootElement.Clone();
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException or JsonException && !ct.IsCancellationRequested)
        {
            _logger.LogTrace(e, "League client did not answer {Path}", path);
            return null;
        }
    }

    public void Dispose() => _http.Dispose();
}
