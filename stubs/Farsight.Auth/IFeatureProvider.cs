// Stand-in for the maker's Farsight.Auth library (not served by any registry): the feature source
// the gates, filters and serializers ask. The program's implementation is CredentialsConfig.
using NordeTecIPC.LeagueBroadcast.Commands;

namespace Farsight.Auth;

public interface IFeatureProvider
{
    FeatureSet GetCurrentFeatures();

    bool HasFeature(Feature feature);
}
