using System.Net;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace MiviDex.Web.Services;

/// <summary>
/// Lets an action run only for requests from this machine; any other caller gets 403.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public sealed class LocalRequestOnlyAttribute : ActionFilterAttribute
{
    public override void OnActionExecuting(ActionExecutingContext context)
    {
        var connection = context.HttpContext.Connection;
        var remote = connection.RemoteIpAddress;
        // A request with no remote address comes from inside the process (test server, in-memory host).
        var isLocal = remote is null
            || IPAddress.IsLoopback(remote)
            || (connection.LocalIpAddress is { } local && remote.Equals(local));
        if (!isLocal)
        {
            context.Result = new StatusCodeResult(StatusCodes.Status403Forbidden);
        }
    }
}
