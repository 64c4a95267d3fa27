using System.Text.Json.Serialization.Metadata;
using Farsight.Auth;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Common.JsonConverters;

/// <summary>
/// Leaves [Tier]-marked members out of the JSON while the account's tier is below the member's.
/// The tier is read from the feature provider at each write, so a plan change applies to the next
/// response without rebuilding the cached type infos.
/// </summary>
public sealed class TierBasedJsonTypeInfoModifier
{
    private readonly IFeatureProvider _featureProvider;

    public TierBasedJsonTypeInfoModifier(IFeatureProvider featureProvider)
    {
        _featureProvider = featureProvider;
    }

    public void ModifyTypeInfo(JsonTypeInfo typeInfo)
    {
        if (typeInfo.Kind != JsonTypeInfoKind.Object)
            return;

        foreach (var property in typeInfo.Properties)
        {
            var tier = property.AttributeProvider?
                .GetCustomAttributes(typeof(TierAttribute), true)
                .OfType<TierAttribute>()
                .FirstOrDefault();
            if (tier == null)
                continue;

            var minimumTier = tier.MinimumTier;
            var shouldSerialize = property.ShouldSerialize;
            property.ShouldSerialize = (owner, value) =>
                GetCurrentTier() >= minimumTier && (shouldSerialize?.Invoke(owner, value) ?? true);
        }
    }

    /// <summary>
    /// The highest tier whose feature the account holds; Free when it holds none.
    /// </summary>
    private Tier GetCurrentTier()
    {
        var features = _featureProvider.GetCurrentFeatures();
        if (features.Has(Feature.Enterprise))
            return Tier.Enterprise;
        if (features.Has(Feature.Pro))
            return Tier.Pro;
        if (features.Has(Feature.Basic))
            return Tier.Basic;
        return Tier.Free;
    }
}
