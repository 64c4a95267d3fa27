/*
 * Runs the Discord OAuth flow for the desktop app. It trades an authorization code for tokens,
 * looks up the Discord user with the new access token, asks the API gateway to link that user to
 * the account, and only then stores the result in CredentialsConfig. Later callers get a usable
 * access token or a connection status through ValidateAccessToken. That method checks expiry
 * locally, probes users/@me, and falls back to a refresh guarded by a process-wide semaphore.
 * CredentialsConfig is the shared state: token exchange and refresh write it through
 * UpdateDiscordCredentials, while Disconnect and a failed status check wipe it.
 */
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Serialization;
using MiviDex.Common.Auth.Config;
using MiviDex.Web.Api.Dto;
using MiviDex.Web.Services;
using MiviDex.Web.Services.Login;
using Microsoft.Extensions.Logging;

namespace MiviDex.Interface.Services;

public class DiscordAuthService : IDiscordAuthService
{
    private const string ApiEndpoint = "https://discord.com/api/v10";
    /// <summary>
    /// Sent as redirect_uri in the code exchange. Under OAuth 2.0 it has to equal the redirect URI
    /// used when the authorization code was requested, or the token endpoint rejects the code.
    /// </summary>
    private const string RedirectUri = "http://localhost:58869/api/account/discord/callback";

    /// <summary>
    /// Static, so there is at most one refresh at a time across every instance in the process; a
    /// count of 1 makes it a mutex that TryRefreshWithLock holds around the refresh request.
    /// </summary>
    private static readonly SemaphoreSlim TokenSemaphore = new(1, 1);

    private readonly ILogger<DiscordAuthService> _logger;
    private readonly ApiGatewayService _apiGatewayService;

    public DiscordAuthService(
        CredentialsConfig credentialsConfig,
        ApiGatewayService apiGatewayService,
        ILogger<DiscordAuthService> logger)
    {
        _logger = logger;
        _apiGatewayService = apiGatewayService;
        CredentialsConfig = credentialsConfig;
    }

    public CredentialsConfig CredentialsConfig { get; }

    public Task<string> GetClientId()
    {
        // Returns an empty string unless both the client id and the secret are set, which matches
        // the check StartCodeExchange makes before it can use a code.
        return Task.FromResult(HasDiscordApplicationCredentials() ? CredentialsConfig.DiscordClientId : string.Empty);
    }

    /// <summary>
    /// Returns the stored access token after ValidateAccessToken has run, which may replace it with
    /// a refreshed one. On failure it returns an empty string but, unlike GetConnectedStatus, keeps
    /// the stored credentials.
    /// </summary>
    public async Task<string> GetAuthToken()
    {
        if (CredentialsConfig.DiscordAuthToken == null)
        {
            return string.Empty;
        }

        if (!await ValidateAccessToken())
        {
            _logger.LogWarning("Discord access token invalid and attempt to refresh it was unsuccessful");
            return string.Empty;
        }

        // Read after validation, not before, because a refresh inside ValidateAccessToken stores
        // new token data.
        return CredentialsConfig.DiscordAuthToken.AccessToken;
    }

    public async Task<bool> StartCodeExchange(string code)
    {
        if (!HasDiscordApplicationCredentials())
        {
            _logger.LogWarning("Discord OAuth cannot start because DiscordClientId or DiscordClientSecret is missing");
            return false;
        }

        // One client serves both the token request and the user lookup; FetchCurrentUser sets the
        // bearer header on it.
        using var client = CreateDiscordHttpClient();

        var content = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["client_id"] = CredentialsConfig.DiscordClientId,
            ["client_secret"] = CredentialsConfig.DiscordClientSecret,
            ["code"] = code,
            ["grant_type"] = "authorization_code",
            ["redirect_uri"] = RedirectUri
        });

        var response = await client.PostAsync($"{ApiEndpoint}/oauth2/token", content);

        if (!response.IsSuccessStatusCode)
        {
            _logger.LogWarning("Discord token exchange failed with status {StatusCode}", response.StatusCode);
            return false;
        }

        var json = await response.Content.ReadAsStringAsync();
        // A body that is not valid JSON makes Deserialize throw instead of returning false; a null
        // result or a missing access_token ends the exchange with false.
        var tokenData = JsonSerializer.Deserialize<DiscordTokenResponse>(json);
        if (string.IsNullOrEmpty(tokenData?.AccessToken))
        {
            _logger.LogWarning("Discord token exchange did not return an access token");
            return false;
        }

        // The token response carries no user identity, so the user is fetched with the fresh
        // token; its id and username feed both the link request and the stored token.
        var userData = await FetchCurrentUser(client, tokenData.AccessToken);
        if (userData == null)
        {
            return false;
        }

        var authToken = CreateAuthToken(tokenData, userData);
        var linkRequest = new LinkDiscordAccountRequest()
        {
            DiscordUserId = authToken.UserId,
            DiscordUsername = authToken.Username
        };

        // Linking comes before saving. If the gateway rejects it, nothing is stored and the tokens
        // obtained here are dropped without being revoked.
        var linked = await _apiGatewayService.LinkDiscordAccountAsync(linkRequest, default);
        if (!linked)
        {
            _logger.LogWarning("Discord OAuth succeeded, but saving Discord user id to the user table failed");
            return false;
        }

        CredentialsConfig.UpdateDiscordCredentials(authToken);
        return true;
    }

    public async Task<DiscordStatusDTO?> GetConnectedStatus()
    {
        if (CredentialsConfig.DiscordAuthToken == null)
        {
            return null;
        }

        // A token that is neither valid nor refreshable is wiped here, so the next call returns
        // null at the first check without any network request.
        if (!await ValidateAccessToken())
        {
            CredentialsConfig.ClearDiscordCredentials();
            return null;
        }

        return new DiscordStatusDTO
        {
            Connected = true,
            DisplayName = CredentialsConfig.DiscordAuthToken.DisplayName,
            Username = CredentialsConfig.DiscordAuthToken.Username
        };
    }

    /// <summary>
    /// The status codes of the revoke calls are not checked, so a rejected revocation still ends in
    /// ClearDiscordCredentials. The method returns false only when no token was stored.
    /// </summary>
    public async Task<bool> Disconnect()
    {
        var token = CredentialsConfig.DiscordAuthToken;
        if (token == null)
        {
            return false;
        }

        // Revoking needs the client id and secret; without them only the local copy is removed.
        if (HasDiscordApplicationCredentials())
        {
            using var client = CreateDiscordHttpClient();
            await RevokeToken(client, token.AccessToken, "access_token");

            if (!string.IsNullOrEmpty(token.RefreshToken))
            {
                await RevokeToken(client, token.RefreshToken, "refresh_token");
            }
        }

        CredentialsConfig.ClearDiscordCredentials();
        return true;
    }

    private async Task RevokeToken(HttpClient client, string token, string tokenTypeHint)
    {
        var content = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["client_id"] = CredentialsConfig.DiscordClientId,
            ["client_secret"] = CredentialsConfig.DiscordClientSecret,
            ["token"] = token,
            ["token_type_hint"] = tokenTypeHint
        });

        await client.PostAsync($"{ApiEndpoint}/oauth2/token/revoke", content);
    }

    private async Task<bool> ValidateAccessToken()
    {
        if (CredentialsConfig.DiscordAuthToken == null)
        {
            return false;
        }

        if (CredentialsConfig.DiscordAuthToken.ValidUntil < DateTime.UtcNow)
        {
            return await TryRefreshWithLock();
        }

        using var client = CreateDiscordHttpClient();
        var userData = await FetchCurrentUser(client, CredentialsConfig.DiscordAuthToken.AccessToken);

        if (userData == null)
        {
            _logger.LogInformation("Discord access token validation failed, attempting refresh...");
            return await TryRefreshWithLock();
        }

        return true;
    }

    private async Task<bool> TryRefreshWithLock()
    {
        // Captured before waiting so that, once inside the lock, a changed token shows that
        // another caller has already refreshed.
        var staleAccessToken = CredentialsConfig.DiscordAuthToken?.AccessToken;
        await TokenSemaphore.WaitAsync();
        try
        {
            // Re-check under the lock. If another caller refreshed while this one waited, the
            // access token has changed, ValidUntil is in the future and no second refresh is sent.
            if (CredentialsConfig.DiscordAuthToken != null
                && CredentialsConfig.DiscordAuthToken.AccessToken != staleAccessToken
                && CredentialsConfig.DiscordAuthToken.ValidUntil > DateTime.UtcNow)
            {
                return true;
            }

            var refreshToken = CredentialsConfig.DiscordAuthToken?.RefreshToken;
            if (string.IsNullOrEmpty(refreshToken) || !HasDiscordApplicationCredentials())
            {
                return false;
            }

            // True only when the refresh returned a token and stored it; a failure leaves the old
            // stored token in place.
            return await RefreshAccessTokenAsync(refreshToken) != null;
        }
        finally
        {
            // Released in finally so that a throwing HTTP call or deserialization does not leave
            // the static semaphore held and block every later refresh.
            TokenSemaphore.Release();
        }
    }

    /// <summary>
    /// Posts the refresh_token grant, then fetches the user again so the stored token carries the
    /// current name and avatar. The stored credentials change only when both calls succeed.
    /// </summary>
    private async Task<DiscordTokenResponse?> RefreshAccessTokenAsync(string refreshToken)
    {
        using var client = CreateDiscordHttpClient();

        var content = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["client_id"] = CredentialsConfig.DiscordClientId,
            ["client_secret"] = CredentialsConfig.DiscordClientSecret,
            ["grant_type"] = "refresh_token",
            ["refresh_token"] = refreshToken
        });

        var response = await client.PostAsync($"{ApiEndpoint}/oauth2/token", content);

        if (!response.IsSuccessStatusCode)
        {
            _logger.LogWarning("Discord token refresh failed with status {StatusCode}", response.StatusCode);
            return null;
        }

        var json = await response.Content.ReadAsStringAsync();
        var newTokenData = JsonSerializer.Deserialize<DiscordTokenResponse>(json);
        if (string.IsNullOrEmpty(newTokenData?.AccessToken))
        {
            return null;
        }

        var userData = await FetchCurrentUser(client, newTokenData.AccessToken);
        if (userData == null)
        {
            return null;
        }

        CredentialsConfig.UpdateDiscordCredentials(CreateAuthToken(newTokenData, userData));
        return newTokenData;
    }

    /// <summary>
    /// Sets the bearer header on the passed client itself, so later requests through the same
    /// client carry this token too. A non-success status yields null, and a JSON null body also
    /// deserializes to null.
    /// </summary>
    private static async Task<DiscordUserResponse?> FetchCurrentUser(HttpClient client, string accessToken)
    {
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);

        var response = await client.GetAsync($"{ApiEndpoint}/users/@me");
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }

        var json = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<DiscordUserResponse>(json);
    }

    private static DiscordAuthToken CreateAuthToken(DiscordTokenResponse tokenData, DiscordUserResponse userData)
    {
        // Falls back to the username when global_name is null, empty or whitespace; the ?? below
        // also covers a null username.
        var displayName = string.IsNullOrWhiteSpace(userData.GlobalName) ? userData.Username : userData.GlobalName;

        // ValidUntil is set 300 seconds before the real expiry, so the token is refreshed early.
        // For expires_in 604800 it becomes now plus 604500 seconds. Any expires_in up to 300
        // clamps to now, so the token counts as expired at the next check.
        return new DiscordAuthToken
        {
            AccessToken = tokenData.AccessToken,
            RefreshToken = tokenData.RefreshToken,
            ValidUntil = DateTime.UtcNow.AddSeconds(Math.Max(tokenData.ExpiresIn - 300, 0)),
            Scopes = SplitScopes(tokenData.Scope),
            UserId = userData.Id,
            Username = userData.Username,
            DisplayName = displayName ?? string.Empty,
            Avatar = userData.Avatar
        };
    }

    private static List<string> SplitScopes(string? scope)
    {
        // Splits the space-separated scope string, so "identify email" becomes [identify, email].
        // Doubled spaces leave no empty entries, and a null or blank scope gives an empty list.
        return string.IsNullOrWhiteSpace(scope)
            ? new List<string>()
            : scope.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    /// <summary>
    /// Each call builds a new HttpClient that the caller disposes with using; the fixed User-Agent
    /// goes on every request made through it.
    /// </summary>
    private static HttpClient CreateDiscordHttpClient()
    {
        return new HttpClient
        {
            DefaultRequestHeaders =
            {
                UserAgent = { new ProductInfoHeaderValue("LeagueBroadcast", "1.0") }
            }
        };
    }

    /// <summary>
    /// Token exchange, refresh and revocation all need both values; values that are only whitespace
    /// count as missing.
    /// </summary>
    private bool HasDiscordApplicationCredentials()
    {
        return !string.IsNullOrWhiteSpace(CredentialsConfig.DiscordClientId)
               && !string.IsNullOrWhiteSpace(CredentialsConfig.DiscordClientSecret);
    }

    /// <summary>
    /// Binds the token endpoint JSON by the snake_case names in JsonPropertyName. Absent fields
    /// keep their defaults, so a missing expires_in reads as 0 and the token expires at once.
    /// </summary>
    public class DiscordTokenResponse
    {
        [JsonPropertyName("access_token")]
        public string AccessToken { get; set; } = string.Empty;

        [JsonPropertyName("refresh_token")]
        public string RefreshToken { get; set; } = string.Empty;

        [JsonPropertyName("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonPropertyName("scope")]
        public string? Scope { get; set; }
    }

    public class DiscordUserResponse
    {
        [JsonPropertyName("global_name")]
        public string? GlobalName { get; set; }

        [JsonPropertyName("avatar")]
        public string? Avatar { get; set; }

        [JsonPropertyName("id")]
        public string Id { get; set; } = string.Empty;

        [JsonPropertyName("username")]
        public string Username { get; set; } = string.Empty;
    }
}
