using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Services.Webhooks;

/// <summary>
/// Shared feature-gate constant for the webhook stack.
/// </summary>
public static class WebhookFeatureGate
{
    /// <summary>
    /// Single constant so every webhook component gates on the same feature.
    /// </summary>
    public const Feature RequiredFeature = Feature.WebhookIntegration;
}
