namespace MiviDex.Web.Controllers;

/// <summary>
/// One event category of the catalog: its id, the token an endpoint subscribes with, and its
/// events.
/// </summary>
public record WebhookEventCategoryDto(string Id, string Token, List<string> Events);
