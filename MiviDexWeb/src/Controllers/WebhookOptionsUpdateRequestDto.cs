namespace MiviDex.Web.Controllers;

/// <summary>
/// Body of PUT /api/settings/webhooks/options.
/// </summary>
public record WebhookOptionsUpdateRequestDto(bool SendMockEvents);
