/*
 * Holds two init-only base URLs, one for auth and one for email auth, both defaulting to the same
 * host.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace MiviDex.Web.Services;

public class ApiGatewayServiceOptions
{
    public string AuthBaseUrl { get; init; } = "https://auth-gateway.example/";
    public string EmailAuthBaseUrl { get; init; } =
        "https://auth-gateway.example/";
}
