using System.Net.Http.Json;
using System.Text.Json;
using Amazon.Runtime;
using MiviDex.Web.Api.Dto;

namespace MiviDex.Web.Services;

/// <summary>
/// Calls the auth API gateway at the base URL it is given. The client from the factory carries the
/// SigV4 signing handler, which signs each request with the same AWS credentials; the credentials
/// are validated and refreshed before every call.
/// </summary>
public class AuthApiGatewayClient : IAuthApiGateway
{
    /// <summary>
    /// Web defaults write camelCase property names and read them case-insensitively, for both
    /// request bodies and responses.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    private readonly Func<HttpClient> _clientFactory;
    private readonly Func<CancellationToken, Task<bool>> _validateCredentials;
    private readonly ILogger<AuthApiGatewayClient> _logger;
    private readonly Uri _baseUri;

    public AuthApiGatewayClient(
        Func<HttpClient> clientFactory,
        AWSCredentials credentials,
        Func<CancellationToken, Task<bool>> validateCredentials,
        ILogger<AuthApiGatewayClient> logger,
        string baseUrl)
    {
        _clientFactory = clientFactory;
        _validateCredentials = validateCredentials;
        _logger = logger;
        _baseUri = new Uri(baseUrl.EndsWith('/') ? baseUrl : baseUrl + "/");
    }

    public Task<SignUpResult> SignUpAsync(string userEmail, string firstName, string lastName, string? referralCode, CancellationToken ct = default)
        => SendAsync<SignUpResult>(HttpMethod.Post, "account/sign-up", new
        {
            email = userEmail,
            firstName,
            lastName,
            referralCode = referralCode ?? string.Empty
        }, ct);

    public Task<SessionAuthResponse> GetSessionAuthToken(CancellationToken ct = default)
        => SendAsync<SessionAuthResponse>(HttpMethod.Get, "session/token", null, ct);

    public Task<SubscriptionStatusResponse> GetSubscriptionStatus(CancellationToken ct = default)
        => SendAsync<SubscriptionStatusResponse>(HttpMethod.Get, "subscription-status", null, ct);

    public Task<SubscriptionLookup> GetSubscriptionLookupAsync(CancellationToken ct = default)
        => SendAsync<SubscriptionLookup>(HttpMethod.Get, "subscription-status/lookup", null, ct);

    public async Task<string?> CreatePortalSessionAsync(CancellationToken ct = default)
        => (await SendAsync<PortalSession>(HttpMethod.Post, "portal/session", new { }, ct)).Url;

    public Task<CodeChallengeFeaturesResponseDto> RequestCodeChallengeWithFeatures(string challengeString, CancellationToken ct = default)
        => SendAsync<CodeChallengeFeaturesResponseDto>(HttpMethod.Post, "features/code-challenge", new { challenge = challengeString }, ct);

    /// <summary>
    /// A refused checkout comes back with its Error, not as an exception.
    /// </summary>
    public Task<CheckoutResponse> CreateCheckoutSessionAsync(string planId, string interval, string? referralCode, CancellationToken ct = default)
        => SendAsync<CheckoutResponse>(HttpMethod.Post, "checkout/session", new
        {
            planId,
            interval,
            referralCode = referralCode ?? string.Empty
        }, ct, errorBodyIsAnswer: true);

    private async Task<T> SendAsync<T>(HttpMethod method, string path, object? payload, CancellationToken ct,
        bool errorBodyIsAnswer = false)
    {
        // The credential check runs before any request is built; if it fails, nothing is sent.
        if (!await _validateCredentials(ct))
            throw new UnauthorizedAccessException("Could not validate AWS credentials.");

        using var request = new HttpRequestMessage(method, new Uri(_baseUri, path));
        if (payload != null)
            request.Content = JsonContent.Create(payload, options: JsonOptions);

        using var client = _clientFactory();
        using var response = await client.SendAsync(request, ct);
        // A 5xx always throws. A 4xx throws unless errorBodyIsAnswer is set, in which case its
        // body is read as T like a success.
        if (!response.IsSuccessStatusCode && !(errorBodyIsAnswer && (int)response.StatusCode < 500))
        {
            _logger.LogWarning("Auth gateway {Method} {Path} answered {StatusCode}", method, path, response.StatusCode);
            throw new HttpRequestException($"Auth gateway {path} answered {(int)response.StatusCode}.", null, response.StatusCode);
        }

        // A body that deserializes to null becomes an exception, so callers never receive a null
        // T.
        return await response.Content.ReadFromJsonAsync<T>(JsonOptions, ct)
               ?? throw new InvalidOperationException($"Auth gateway {path} answered with an empty body.");
    }

    private sealed class PortalSession
    {
        public string? Url { get; set; }
    }
}
