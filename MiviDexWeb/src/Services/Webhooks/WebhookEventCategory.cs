namespace MiviDex.Web.Services.Webhooks;

/// <summary>
/// A subscribable group of game events.
/// <c>Token</c> is the "category:*" key for the group;
/// <c>Events</c> are the concrete events in the group.
/// </summary>
public sealed record WebhookEventCategory(string Id, string[] Events)
{
    /// <summary>The category token, e.g. "category:items".</summary>
    public string Token { get; } = $"category:{Id}";
}
