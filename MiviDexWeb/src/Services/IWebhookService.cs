namespace MiviDex.Web.Services;

/// <summary>
/// Outbound webhook subscriptions: the endpoints that the daemon's broadcasts are delivered to.
/// Create and Update answer the endpoint, or null and the error text.
/// </summary>
public interface IWebhookService
{
    IReadOnlyList<WebhookEndpointRecord> List();

    WebhookEndpointRecord? Get(string id);

    (WebhookEndpointRecord? Endpoint, string? Error) Create(string name, string url, string? secret, List<string>? events);

    (WebhookEndpointRecord? Endpoint, string? Error) Update(string id, string? name, string? url, string? secret, bool? clearSecret, List<string>? events, bool? enabled);

    bool Delete(string id);
}
