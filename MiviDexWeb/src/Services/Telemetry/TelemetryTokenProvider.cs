using Amazon;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using MiviDex.Common.Auth.Services;
using Microsoft.Extensions.Logging;
using System.Net.Http;
using System.Net.Http.Json;

namespace MiviDex.Web.Services.Telemetry;

public sealed class TelemetryTokenProvider
{
    private static readonly Uri  AuthBase = new("https://telemetry-auth.example/");
    private static readonly RegionEndpoint Region   = RegionEndpoint.EUCentral1;
    private const string ServiceExecuteApi = "execute-api";

    private readonly IHttpClientFactory            _httpClientFactory;
    private readonly AWSCredentials                _awsCredentials;
    private readonly ICredentialsValidationService _validationService;
    private readonly ILogger<TelemetryTokenProvider> _logger;
    /// <summary>
    /// Serializes refreshes so concurrent callers trigger only one token request.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    /// <summary>
    /// One token is cached at a time, together with the app id it was minted for.
    /// </summary>
    private string?        _token;
    private string?        _tokenApp;
    private DateTimeOffset _expiresAt = DateTimeOffset.MinValue;

    public TelemetryTokenProvider(
        IHttpClientFactory httpClientFactory,
        AWSCredentials awsCredentials,
        ICredentialsValidationService validationService,
        ILogger<TelemetryTokenProvider> logger)
    {
        _httpClientFactory = httpClientFactory;
        _awsCredentials    = awsCredentials;
        _validationService = validationService;
        _logger            = logger;
    }

    /// <summary>
    /// Returns a valid telemetry token for the given app, fetching a new one when the
    /// cached token has fewer than 60 s remaining. Returns null on any failure — the caller
    /// (NordeTecTelemetryClient) sends the batch anyway.
    /// </summary>
    public async Task<string?> GetTokenAsync(string app, CancellationToken ct = default)
    {
        // Fast path — no lock needed, reads are atomic on reference types.
        if (_token is not null && _tokenApp == app && DateTimeOffset.UtcNow < _expiresAt - TimeSpan.FromSeconds(60))
            return _token;

        // Cancellation here throws before the try, so the semaphore is never released without
        // having been taken.
        await _gate.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // Re-check inside the lock — another thread may have refreshed while we waited.
            if (_token is not null && _tokenApp == app && DateTimeOffset.UtcNow < _expiresAt - TimeSpan.FromSeconds(60))
                return _token;

            // Credentials are refreshed first because the request is signed with the AWS
            // credentials for execute-api.
            var valid = await _validationService.ValidateAndRefreshAsync(ct).ConfigureAwait(false);
            if (!valid) return null;

            using var client = _httpClientFactory.CreateClient("aws-execute-api");
            var response = await client.GetAsync(
                new Uri(AuthBase, $"telemetry-token?app={Uri.EscapeDataString(app)}"),
                        Region.SystemName, ServiceExecuteApi, _awsCredentials, ct)
                .ConfigureAwait(false);

            if (!response.IsSuccessStatusCode)
            {
                _logger.LogDebug("telemetry-token returned {Status}; sending without token", (int)response.StatusCode);
                return null;
            }

            var dto = await response.Content.ReadFromJsonAsync<TokenDto>(ct).ConfigureAwait(false);
            if (dto is null || string.IsNullOrEmpty(dto.Token)) return null;

            _tokenApp  = null;
            _token     = dto.Token;
            _tokenApp  = app;
            // Exp is in Unix seconds. For example, 1700000000 gives an expiry at that UTC instant,
            // so reuse stops 60 s before it.
            _expiresAt = DateTimeOffset.FromUnixTimeSeconds(dto.Exp);
            return _token;
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "telemetry-token fetch failed; sending without token");
            return null;
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Clears the cached token. Wired to TelemetryOptions.OnUnauthorized so a 401
    /// forces a fresh mint on the next GetTokenAsync call.
    /// </summary>
    public void Invalidate()
    {
        // These two writes are not under the lock; a refresh that is running can overwrite them.
        _token     = null;
        _expiresAt = DateTimeOffset.MinValue;
    }

    private sealed record TokenDto(string Token, long Exp);
}
