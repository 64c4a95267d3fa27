using MiviDex.Common.Auth.Services;
using NordeTecIPC.LeagueBroadcast.Commands;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace MiviDex.Common.Auth.Filters;

/// <summary>
/// Lets a request through when the account holds at least one of the features; answers 403 otherwise.
/// </summary>
public class FeatureGateFilter : IAuthorizationFilter
{
    private readonly IFeatureEntitlementService _entitlements;
    private readonly Feature[] _features;

    public FeatureGateFilter(IFeatureEntitlementService entitlements, Feature[] features)
    {
        _entitlements = entitlements;
        _features = features;
    }

    public void OnAuthorization(AuthorizationFilterContext context)
    {
        if (_entitlements.HasAnyFeature(_features))
            return;

        context.Result = new ObjectResult($"This endpoint requires the {string.Join(" or ", _features)} feature.")
        {
            StatusCode = StatusCodes.Status403Forbidden
        };
    }
}
