// Stand-in for the maker's NordeTec.Telemetry client library (not served by any registry): queues
// events with the identity and features set on it and posts them as one JSON batch to the ingest
// server named in TelemetryOptions, with the bearer token it is given. Nothing is queued or sent
// without consent.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.Extensions.Logging;

namespace NordeTec.Telemetry;

public class NordeTecTelemetryClient
{
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(10) };

    private readonly TelemetryOptions _options;
    private readonly ILogger<NordeTecTelemetryClient> _logger;
    private readonly ConcurrentQueue<Dictionary<string, object?>> _queue = new();
    private string? _distinctId;
    private string[] _features = [];

    public NordeTecTelemetryClient(TelemetryOptions options, ILogger<NordeTecTelemetryClient> logger)
    {
        _options = options;
        _logger = logger;
    }

    public void SetDistinctId(string distinctId) => _distinctId = distinctId;

    public void SetFeatures(IEnumerable<string> features) => _features = features.ToArray();

    public void Track(string eventName, Dictionary<string, object>? properties = null) =>
        Enqueue("track", new() { ["event"] = eventName, ["properties"] = properties });

    public void Identify(string distinctId, Dictionary<string, object> traits)
    {
        _distinctId = distinctId;
        Enqueue("identify", new() { ["traits"] = traits });
    }

    public void GroupIdentify(string groupKey, string groupId) =>
        Enqueue("group", new() { ["groupKey"] = groupKey, ["groupId"] = groupId });

    private void Enqueue(string type, Dictionary<string, object?> entry)
    {
        if (!_options.ConsentEnabled())
            return;
        entry["type"] = type;
        entry["distinctId"] = _distinctId;
        entry["features"] = _features;
        entry["time"] = DateTime.UtcNow;
        _queue.Enqueue(entry);
    }

    /// <summary>
    /// Sends the queued events; in the background this returns without waiting for the send.
    /// Failures are logged and the batch is dropped.
    /// </summary>
    public Task FlushAsync(bool background, CancellationToken cancellationToken = default)
    {
        var send = SendAsync(cancellationToken);
        return background ? Task.CompletedTask : send;
    }

    private async Task SendAsync(CancellationToken ct)
    {
        var batch = new List<Dictionary<string, object?>>();
        while (_queue.TryDequeue(out var entry))
            batch.Add(entry);
        if (batch.Count == 0 || !_options.ConsentEnabled() || string.IsNullOrEmpty(_options.IngestUrl))
            return;

        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, _options.IngestUrl.TrimEnd('/') + "/track");
            request.Content = JsonContent.Create(new { appId = _options.AppId, appKey = _options.AppKey, events = batch });
            if (await _options.GetTokenAsync(ct) is { Length: > 0 } token)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

            using var response = await Http.SendAsync(request, ct);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
                _options.OnUnauthorized?.Invoke();
            else if (!response.IsSuccessStatusCode)
                _logger.LogDebug("Telemetry ingest answered {StatusCode}", response.StatusCode);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            _logger.LogDebug(ex, "Telemetry batch of {Count} events not sent", batch.Count);
        }
    }
}
