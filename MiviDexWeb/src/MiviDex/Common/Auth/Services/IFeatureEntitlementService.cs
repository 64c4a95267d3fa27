using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Common.Auth.Services;

/// <summary>
/// Answers the feature gates of one request from the current feature provider.
/// </summary>
public interface IFeatureEntitlementService
{
    bool HasFeature(Feature feature);

    bool HasAnyFeature(IEnumerable<Feature> features);
}
