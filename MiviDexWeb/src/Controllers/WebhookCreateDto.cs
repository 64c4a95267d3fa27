namespace MiviDex.Web.Controllers;

/// <summary>
/// Body of POST /api/webhooks: the endpoint to register. A missing secret leaves the deliveries
/// signed with an empty key; a missing event list subscribes to nothing.
/// </summary>
public record WebhookCreateDto(string Name, string Url, string? Secret, List<string>? Events);
