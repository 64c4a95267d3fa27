using NordeTecIPC.LeagueBroadcast.Commands;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Common.Auth.Filters;

/// <summary>
/// The controller or action answers 403 unless the account holds the feature. Arguments[0] is the
/// feature, as SwaggerTierOperationFilter reads it.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class RequiresFeatureAttribute : TypeFilterAttribute
{
    public RequiresFeatureAttribute(Feature feature) : base(typeof(RequiresFeatureFilter))
    {
        Arguments = [feature];
    }
}
