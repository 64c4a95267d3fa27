namespace MiviDex.Web.Services.Webhooks;

/// <summary>
/// Outcome of one delivery attempt: success means the endpoint answered 2xx.
/// </summary>
public record WebhookDeliveryResult(bool Success, int? HttpStatus, string? Error, long DurationMs);
