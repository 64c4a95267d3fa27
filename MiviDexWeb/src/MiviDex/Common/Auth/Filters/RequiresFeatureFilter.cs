using MiviDex.Common.Auth.Services;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Common.Auth.Filters;

/// <summary>
/// The gate of a single feature.
/// </summary>
public class RequiresFeatureFilter : FeatureGateFilter
{
    public RequiresFeatureFilter(IFeatureEntitlementService entitlements, Feature feature)
        : base(entitlements, [feature])
    {
    }
}
