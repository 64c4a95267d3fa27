namespace MiviDex.Web.Services.Webhooks;

/// <summary>
/// Delivery status of one endpoint, kept in memory by WebhookDeliveryService.
/// </summary>
public record WebhookDeliveryStatus(
    DateTime? LastSuccessAtUtc,
    DateTime? LastAttemptAtUtc,
    string? LastError,
    int ConsecutiveFailures);
