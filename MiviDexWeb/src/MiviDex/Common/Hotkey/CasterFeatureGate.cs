using Farsight.Auth;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Common.Hotkey;

/// <summary>
/// Which licence feature an overlay needs before a caster (or the ingame API) may show it. The
/// overlay names are those of the ingame serialization options and the caster's "Latest..." views.
/// </summary>
public static class CasterFeatureGate
{
    /// <summary>
    /// The feature the overlay needs, or null when the InGame feature of the caller suffices.
    /// </summary>
    public static Feature? GetRequiredFeature(string overlayName)
    {
        if (overlayName.StartsWith("Announcer", StringComparison.Ordinal))
            return Feature.Announcer;
        if (overlayName.StartsWith("SideInfo", StringComparison.Ordinal))
            return Feature.SatSideInfo;
        // The statistic overlays: damage, gold, objective and teamfight analyses and the champion detail.
        if (overlayName.Contains("Damage", StringComparison.Ordinal)
            || overlayName.Contains("Gold", StringComparison.Ordinal)
            || overlayName.Contains("Teamfight", StringComparison.Ordinal)
            || overlayName.StartsWith("LatestObjective", StringComparison.Ordinal)
            || overlayName is "ObjectiveDps" or "ObjectiveRecap" or "ChampionDetail")
            return Feature.StatsOverlays;
        return null;
    }

    /// <summary>
    /// The feature an in-game caster button needs: that of its overlay.
    /// </summary>
    public static Feature? GetRequiredFeature(CastermodeConfig.OverlayButtonConfig button) =>
        GetRequiredFeature(button.OverlayName);

    /// <summary>
    /// True when no feature is required or the licence holds it.
    /// </summary>
    public static bool IsAllowed(IFeatureProvider featureProvider, Feature? requiredFeature) =>
        requiredFeature is null || featureProvider.HasFeature(requiredFeature.Value);
}
