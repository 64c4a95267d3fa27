// Stand-in for the maker's Farsight.Auth library (not served by any registry): the set of features
// an account holds. Callers enumerate it and ask Has.
using System.Collections;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace Farsight.Auth;

public sealed class FeatureSet : IEnumerable<Feature>
{
    public static readonly FeatureSet Empty = new([]);

    private readonly HashSet<Feature> _features;

    public FeatureSet(IEnumerable<Feature> features)
    {
        _features = new HashSet<Feature>(features);
    }

    public bool Has(Feature feature) => _features.Contains(feature);

    public IEnumerator<Feature> GetEnumerator() => _features.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
