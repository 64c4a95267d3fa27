namespace MiviDex.Web.Controllers;

/// <summary>
/// Body of PATCH /api/webhooks/{id}: only the fields present change. Clear drops the stored
/// secret.
/// </summary>
public record WebhookUpdateDto(string? Name, string? Url, string? Secret, bool? Clear, List<string>? Events, bool? Enabled);
