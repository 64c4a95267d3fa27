using NordeTecIPC.LeagueBroadcast.Commands;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Common.Auth.Filters;

/// <summary>
/// The action answers 403 unless the account holds the Basic plan feature.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class RequiresBasicTierAttribute : TypeFilterAttribute
{
    public RequiresBasicTierAttribute() : base(typeof(RequiresFeatureFilter))
    {
        Arguments = [Feature.Basic];
    }
}
