using NordeTecIPC.LeagueBroadcast.Commands;
using Farsight.Auth;

namespace MiviDex.Common.Auth.Services;

/// <summary>
/// Answers feature checks from the current feature provider.
/// </summary>
public class FeatureEntitlementService : IFeatureEntitlementService
{
    private readonly IFeatureProvider _featureProvider;

    public FeatureEntitlementService(IFeatureProvider featureProvider)
    {
        _featureProvider = featureProvider;
    }

    public bool HasFeature(Feature feature) => _featureProvider.HasFeature(feature);

    public bool HasAnyFeature(IEnumerable<Feature> features)
    {
        var current = _featureProvider.GetCurrentFeatures();
        // The feature set is read once for all checks. An empty list answers false.
        return features.Any(current.Has);
    }
}
