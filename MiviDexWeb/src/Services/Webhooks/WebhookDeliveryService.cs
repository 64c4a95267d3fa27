using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Text.Json;
using System.Threading.Channels;
using MiviDex.Common.Config;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.Webhooks;

/// <summary>
/// Sends webhook deliveries to the endpoints of webhooks.json: one queue and one sender a
/// endpoint, so a slow receiver never holds up the others. Every body is signed with the
/// endpoint's secret (WebhookSignature) and the delivery status of each endpoint is kept in
/// memory. Also the endpoint store behind /api/webhooks (IWebhookService).
/// </summary>
public class WebhookDeliveryService : IWebhookService, IDisposable
{
    public const string SignatureHeader = "X-Webhook-Signature";
    public const string EventHeader = "X-Webhook-Event";
    public const string DeliveryHeader = "X-Webhook-Delivery";

    /// <summary>Deliveries waiting for one endpoint; the oldest is dropped beyond this.</summary>
    private const int MaxQueuedPerEndpoint = 100;

    private sealed record QueuedDelivery(WebhookEndpointEntry Endpoint, string EventName, string Body, string DeliveryId);

    private readonly ILogger<WebhookDeliveryService> _logger;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly WebhooksConfig _config;
    private readonly Action<WebhooksConfig> _persist;
    /// <summary>
    /// Keyed by endpoint id and kept in memory only, so it starts empty after a restart.
    /// </summary>
    private readonly ConcurrentDictionary<string, WebhookDeliveryStatus> _status = new();
    /// <summary>
    /// One channel per endpoint id, created by the first Enqueue; Delete does not remove it.
    /// </summary>
    private readonly ConcurrentDictionary<string, Channel<QueuedDelivery>> _queues = new();
    private readonly CancellationTokenSource _shutdown = new();

    public WebhookDeliveryService(
        ILogger<WebhookDeliveryService> logger,
        IHttpClientFactory httpClientFactory,
        WebhooksConfig config,
        Action<WebhooksConfig>? persist = null)
    {
        _logger = logger;
        _httpClientFactory = httpClientFactory;
        _config = config;
        // Tests may pass their own persist; by default changes go to the config file.
        _persist = persist ?? ConfigUtils.SaveConfig;
    }

    public WebhookDeliveryStatus? GetStatus(string endpointId)
        => _status.TryGetValue(endpointId, out var status) ? status : null;

    public void ResetStatus(string endpointId) => _status.TryRemove(endpointId, out _);

    /// <summary>
    /// Queues one delivery for the endpoint and returns at once; the endpoint's sender posts it.
    /// </summary>
    public void Enqueue(WebhookEndpointEntry endpoint, string eventName, string? body, string deliveryId)
    {
        // A null body queues nothing and reports nothing.
        if (body is null)
        {
            return;
        }

        var queue = _queues.GetOrAdd(endpoint.Id, id =>
        {
            var channel = Channel.CreateBounded<QueuedDelivery>(new BoundedChannelOptions(MaxQueuedPerEndpoint)
            {
                FullMode = BoundedChannelFullMode.DropOldest,
                SingleReader = true
            });
            _ = Task.Run(() => RunSenderAsync(channel.Reader, _shutdown.Token));
            return channel;
        });
        // Never fails on a DropOldest channel: the 101st waiting delivery pushes out the oldest.
        queue.Writer.TryWrite(new QueuedDelivery(endpoint, eventName, body, deliveryId));
    }

    /// <summary>
    /// Drops every delivery that has not been sent yet.
    /// </summary>
    public void ClearQueues()
    {
        foreach (var queue in _queues.Values)
        {
            // A delivery the sender has already taken is still sent.
            while (queue.Reader.TryRead(out _))
            {
            }
        }
    }

    /// <summary>
    /// Sends a "webhook.test" event to the endpoint right away and answers how it went.
    /// </summary>
    public Task<WebhookDeliveryResult> SendTestAsync(WebhookEndpointEntry endpoint)
    {
        var deliveryId = "whd_" + Guid.NewGuid().ToString("N");
        var body = JsonSerializer.Serialize(new
        {
            id = deliveryId,
            @event = WebhookEventCatalog.TestEvent,
            apiVersion = 1,
            timestamp = DateTime.UtcNow.ToString("O"),
            sequence = 0,
            isMock = false,
            data = new { endpointId = endpoint.Id, name = endpoint.Name }
        });
        // Goes straight out, not through the endpoint's queue, but still updates its status.
        return SendAsync(endpoint, WebhookEventCatalog.TestEvent, body, deliveryId, _shutdown.Token);
    }

    private async Task RunSenderAsync(ChannelReader<QueuedDelivery> reader, CancellationToken cancellationToken)
    {
        try
        {
            // Shutdown ends ReadAllAsync with OperationCanceledException, which the catch turns
            // into a quiet end of the sender.
            await foreach (var item in reader.ReadAllAsync(cancellationToken))
            {
                await SendAsync(item.Endpoint, item.EventName, item.Body, item.DeliveryId, cancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    private async Task<WebhookDeliveryResult> SendAsync(WebhookEndpointEntry endpoint, string eventName, string body, string deliveryId, CancellationToken cancellationToken)
    {
        // The signature covers exactly these bytes, so a receiver must verify the raw body.
        var bytes = Encoding.UTF8.GetBytes(body);
        var watch = Stopwatch.StartNew();
        WebhookDeliveryResult result;
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, endpoint.Url);
            request.Content = new ByteArrayContent(bytes);
            request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json") { CharSet = "utf-8" };
            request.Headers.TryAddWithoutValidation(SignatureHeader, WebhookSignature.ComputeHeader(endpoint.Secret, bytes));
            request.Headers.TryAddWithoutValidation(EventHeader, eventName);
            request.Headers.TryAddWithoutValidation(DeliveryHeader, deliveryId);

            using var response = await _httpClientFactory.CreateClient("webhooks").SendAsync(request, cancellationToken);
            var code = (int)response.StatusCode;
            result = response.IsSuccessStatusCode
                ? new WebhookDeliveryResult(true, code, null, watch.ElapsedMilliseconds)
                : new WebhookDeliveryResult(false, code, $"HTTP {code} {response.ReasonPhrase}", watch.ElapsedMilliseconds);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or InvalidOperationException)
        {
            result = new WebhookDeliveryResult(false, null, ex.Message, watch.ElapsedMilliseconds);
        }

        var now = DateTime.UtcNow;
        // Success resets the failure count and sets both times; a failure keeps the last success.
        // E.g. three failures after a success leave ConsecutiveFailures at 3 with LastSuccessAtUtc
        // unchanged.
        _status.AddOrUpdate(endpoint.Id,
            _ => result.Success ? new(now, now, null, 0) : new(null, now, result.Error, 1),
            (_, old) => result.Success
                ? new(now, now, null, 0)
                : old with { LastAttemptAtUtc = now, LastError = result.Error, ConsecutiveFailures = old.ConsecutiveFailures + 1 });
        if (!result.Success)
        {
            _logger.LogWarning("[Webhooks] Delivery of {Event} to {EndpointId} failed: {Error}", eventName, endpoint.Id, result.Error);
        }
        return result;
    }

    public IReadOnlyList<WebhookEndpointRecord> List()
    {
        lock (_config.SyncRoot)
        {
            return _config.Endpoints.Select(ToRecord).ToList();
        }
    }

    public WebhookEndpointRecord? Get(string id)
    {
        lock (_config.SyncRoot)
        {
            var entry = _config.Endpoints.FirstOrDefault(e => e.Id == id);
            return entry is null ? null : ToRecord(entry);
        }
    }

    public (WebhookEndpointRecord? Endpoint, string? Error) Create(string name, string url, string? secret, List<string>? events)
    {
        var error = ValidateName(name) ?? ValidateUrl(url) ?? ValidateEvents(events);
        if (error is not null)
        {
            return (null, error);
        }

        var entry = new WebhookEndpointEntry
        {
            Name = name.Trim(),
            Url = url.Trim(),
            Secret = secret ?? "",
            Events = events ?? [],
            CreatedAtUtc = DateTime.UtcNow.ToString("O")
        };
        lock (_config.SyncRoot)
        {
            _config.Endpoints.Add(entry);
            _persist(_config);
            return (ToRecord(entry), null);
        }
    }

    public (WebhookEndpointRecord? Endpoint, string? Error) Update(string id, string? name, string? url, string? secret, bool? clearSecret, List<string>? events, bool? enabled)
    {
        // Validated outside the lock; an unknown id is reported before any validation error.
        var error = (name is null ? null : ValidateName(name)) ?? (url is null ? null : ValidateUrl(url)) ?? ValidateEvents(events);
        lock (_config.SyncRoot)
        {
            var entry = _config.Endpoints.FirstOrDefault(e => e.Id == id);
            if (entry is null)
            {
                return (null, "Webhook not found");
            }
            if (error is not null)
            {
                return (null, error);
            }

            if (name is not null) entry.Name = name.Trim();
            // The status is reset only when the trimmed URL really changes, so failures of the old
            // target do not carry over.
            if (url is not null && !string.Equals(entry.Url, url.Trim(), StringComparison.Ordinal))
            {
                entry.Url = url.Trim();
                ResetStatus(entry.Id);
            }
            // clearSecret wins over a new secret sent in the same call.
            if (clearSecret == true) entry.Secret = "";
            else if (secret is not null) entry.Secret = secret;
            if (events is not null) entry.Events = events;
            if (enabled is not null) entry.Enabled = enabled.Value;
            _persist(_config);
            return (ToRecord(entry), null);
        }
    }

    public bool Delete(string id)
    {
        lock (_config.SyncRoot)
        {
            if (_config.Endpoints.RemoveAll(e => e.Id == id) == 0)
            {
                return false;
            }
            ResetStatus(id);
            _persist(_config);
            return true;
        }
    }

    private static string? ValidateName(string? name)
        => string.IsNullOrWhiteSpace(name) ? "Name is required" : null;

    private static string? ValidateUrl(string? url)
    {
        // A null or blank URL fails here too.
        if (!Uri.TryCreate(url?.Trim(), UriKind.Absolute, out var uri))
        {
            return "URL must be an absolute URL";
        }
        if (uri.Scheme != Uri.UriSchemeHttps)
        {
            return "URL must use https";
        }
        // A literal address skips the controller's DNS check, so the private ranges are refused here.
        return System.Net.IPAddress.TryParse(uri.Host.Trim('[', ']'), out var ip) && IsPrivateLiteral(ip)
            ? $"URL host {uri.Host} is a private/loopback/link-local address; webhook targets must be publicly reachable."
            : null;
    }

    private static bool IsPrivateLiteral(System.Net.IPAddress ip)
    {
        if (ip.IsIPv4MappedToIPv6) ip = ip.MapToIPv4();
        if (System.Net.IPAddress.IsLoopback(ip) || ip.Equals(System.Net.IPAddress.Any) || ip.Equals(System.Net.IPAddress.IPv6Any) || ip.IsIPv6LinkLocal)
        {
            return true;
        }
        var b = ip.GetAddressBytes();
        // fc00::/7, 0/8, 10/8, 172.16/12, 192.168/16, 169.254/16 and 100.64/10; e.g. 172.31: 31 &
        // 0xf0 = 16 is refused, 172.32: 32 is allowed; 100.127: 127 & 0xc0 = 64 is refused.
        return b.Length == 16
            ? (b[0] & 0xfe) == 0xfc
            : b[0] is 0 or 10 || (b[0] == 172 && (b[1] & 0xf0) == 16) || (b[0] == 192 && b[1] == 168)
              || (b[0] == 169 && b[1] == 254) || (b[0] == 100 && (b[1] & 0xc0) == 64);
    }

    private static string? ValidateEvents(List<string>? events)
        => events?.FirstOrDefault(e => !WebhookEventCatalog.IsValidSubscriptionValue(e)) is { } unknown
            ? $"Unknown event or category: {unknown}"
            : null;

    private WebhookEndpointRecord ToRecord(WebhookEndpointEntry entry)
    {
        var status = GetStatus(entry.Id);
        // An unparsable creation time leaves created at DateTime.MinValue.
        DateTime.TryParse(entry.CreatedAtUtc, System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.RoundtripKind, out var created);
        return new WebhookEndpointRecord(entry.Id, entry.Name, entry.Url, entry.Enabled, [.. entry.Events], created,
            status?.LastSuccessAtUtc, status?.LastAttemptAtUtc, status?.LastError ?? "", status?.ConsecutiveFailures ?? 0);
    }

    public void Dispose()
    {
        // Stops the senders; the host may dispose this instance once for each registration.
        _shutdown.Cancel();
    }
}
