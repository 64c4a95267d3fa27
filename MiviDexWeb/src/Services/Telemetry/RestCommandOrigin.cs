using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;

namespace MiviDex.Web.Services.Telemetry;

/// <summary>
/// Distinguishes real browser traffic from REST API client traffic (e.g. plugins)
/// on the shared <c>/api/command</c> pathway.
///
/// Browsers always send an Origin (CORS) and/or Referer (top-level navigation) header;
/// plain HTTP clients send neither, so those requests get a sentinel origin.
/// </summary>
public static class RestCommandOrigin
{
    /// <summary>Resolves the origin to report for a command request.</summary>
    public static string Resolve(HttpRequest request, string browserOrigin)
    {
        // A non-empty Origin or Referer counts as a browser; either header alone is enough.
        var isBrowser = !StringValues.IsNullOrEmpty(request.Headers.Origin) ||
                        !StringValues.IsNullOrEmpty(request.Headers.Referer);
        return isBrowser ? browserOrigin : "rest-client";
    }
}
