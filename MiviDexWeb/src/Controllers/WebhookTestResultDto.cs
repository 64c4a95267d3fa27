namespace MiviDex.Web.Controllers;

/// <summary>
/// Answer of a test delivery: whether the endpoint answered 2xx, its status code, the error and
/// the round trip time.
/// </summary>
public record WebhookTestResultDto(bool Success, int? HttpStatus, string? Error, long DurationMs);
