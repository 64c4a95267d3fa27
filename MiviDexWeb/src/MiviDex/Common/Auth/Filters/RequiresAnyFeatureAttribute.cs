using NordeTecIPC.LeagueBroadcast.Commands;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Common.Auth.Filters;

/// <summary>
/// The controller or action answers 403 unless the account holds at least one of the features.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class RequiresAnyFeatureAttribute : TypeFilterAttribute
{
    public RequiresAnyFeatureAttribute(params Feature[] features) : base(typeof(FeatureGateFilter))
    {
        Arguments = [features];
    }
}
