using MiviDex.Common.Http.WS;
using MiviDex.Common.JsonConverters;
using NordeTecIPC.LeagueBroadcast.Commands;
using Farsight.Auth;
using System;
using System.Reflection;

namespace MiviDex.Web.Utils;

/// <summary>
/// Ungated messages always pass; gated ones pass only with a provider whose current features
/// include the required one.
/// </summary>
public static class WebsocketMessageTierHelper
{
    /// <summary>
    /// Checks if a websocket message should be sent based on the user's feature access.
    /// </summary>
    /// <param name="message">The websocket message to check.</param>
    /// <param name="featureProvider">The feature provider to check access against.</param>
    /// <returns>True if the message should be sent, false otherwise.</returns>
    public static bool ShouldSendMessage(IWebsocketMessage message, IFeatureProvider? featureProvider)
    {
        // A null message has no type to inspect, so it is let through rather than blocked; callers
        // must not rely on this to filter empty sends.
        if (message is null)
            return true;

        var messageType = message.GetType();
        // The attribute is read from the runtime type, so a gated subclass is checked even when
        // passed as the interface.
        var featureGated = messageType.GetCustomAttribute<FeatureGatedAttribute>();

        // If message is not feature gated, send it
        if (featureGated is null)
            return true;

        // If no feature provider, don't send feature-gated messages
        if (featureProvider is null)
            return false;

        // Check if user has the required feature
        return featureProvider.GetCurrentFeatures().Has(featureGated.RequiredFeature);
    }

    /// <summary>
    /// Gets the feature requirement from a message type.
    /// </summary>
    /// <param name="messageType">The message type to check.</param>
    /// <param name="requiredFeature">The required feature if the message is gated.</param>
    /// <returns>True if the message is feature gated, false otherwise.</returns>
    public static bool HasFeatureRequirement(Type messageType, out Feature requiredFeature)
    {
        var featureGated = messageType.GetCustomAttribute<FeatureGatedAttribute>();
        if (featureGated is not null)
        {
            requiredFeature = featureGated.RequiredFeature;
            return true;
        }
        
        // Feature's default is returned only as a placeholder; read it only when the method
        // returns true.
        requiredFeature = default;
        return false;
    }
}
