using Farsight.Auth;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Common.Hotkey;

/// <summary>
/// The feature a caster action needs before it may show its overlay. Every in-game overlay needs
/// the in-game overlay feature; a null requirement admits the action.
/// </summary>
public static class CasterFeatureGate
{
    public static Feature? GetRequiredFeature(string overlayName) => Feature.InGame;

    public static Feature? GetRequiredFeature(CastermodeConfig.OverlayButtonConfig button) =>
        GetRequiredFeature(button.OverlayName);

    public static bool IsAllowed(IFeatureProvider featureProvider, Feature? requiredFeature) =>
        requiredFeature is null || featureProvider.HasFeature(requiredFeature.Value);
}
