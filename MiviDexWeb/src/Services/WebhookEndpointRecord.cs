namespace MiviDex.Web.Services;

/// <summary>
/// A registered webhook endpoint together with its delivery status, as IWebhookService hands it
/// out. The secret stays inside the service.
/// </summary>
public record WebhookEndpointRecord(
    string Id,
    string Name,
    string Url,
    bool Enabled,
    List<string> Events,
    DateTime CreatedAtUtc,
    DateTime? LastSuccessAtUtc,
    DateTime? LastAttemptAtUtc,
    string LastError,
    int ConsecutiveFailures);
