namespace MiviDex.Web.Controllers;

/// <summary>
/// Body of PUT /api/settings/webhooks/{id}; every field is replaced.
/// </summary>
public record WebhookEndpointUpdateRequestDto(string Name, string Url, bool Enabled, List<string>? Events);
