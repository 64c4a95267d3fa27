/*
 * Manages a Twitch OAuth session held in CredentialsConfig. It exchanges an authorization code for
 * tokens, checks them against the validate endpoint, refreshes them under a process-wide lock, and
 * revokes and clears them on disconnect. The public getters run ValidateAccessToken before
 * returning stored values, and it falls back to TryRefreshWithLock when the token is past
 * ValidUntil or Twitch answers 401. StartCodeExchange and RefreshAccessTokenAsync both query Helix
 * /users with the new token, then store the token, display name and broadcaster id in one
 * UpdateTwitchCredentials call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using MiviDex.Common.Auth.Config;
using MiviDex.Web.Api.Dto;
using MiviDex.Web.Config;
using MiviDex.Web.Services.Login;
using Microsoft.Extensions.Logging;

namespace MiviDex.Host.Services;

public class TwitchAuthService : ITwitchAuthService
{
    /// <summary>
    /// Static, so every instance in the process shares this gate, and a count of 1 lets one refresh
    /// run at a time.
    /// </summary>
    private static readonly SemaphoreSlim _tokenSemaphore = new(1, 1);
    private readonly ILogger<TwitchAuthService> _logger;
    private readonly TwitchConfig _twitchConfig;

    public TwitchAuthService(CredentialsConfig credentialsConfig, TwitchConfig twitchConfig, ILogger<TwitchAuthService> logger)
    {
        _logger = logger;
        _twitchConfig = twitchConfig;
        CredentialsConfig = credentialsConfig;
    }

    /// <summary>
    /// Holds the stored TwitchAuthToken that these methods read and replace; apart from the
    /// semaphore, it is the state shared between calls.
    /// </summary>
    public CredentialsConfig CredentialsConfig { get; }

    /// <summary>
    /// Returns empty when no token is stored, or when validation and the refresh it may trigger
    /// both fail.
    /// </summary>
    public async Task<string> GetAuthToken()
    {
        if (CredentialsConfig.TwitchAuthToken == null)
        {
            return string.Empty;
        }

        // validate token
        if (!await ValidateAccessToken())
        {
            _logger.LogWarning(
                "Twitch access token invalid and attempt to Refresh it was unsuccessful");
            return string.Empty;
        }

        // Read after validation on purpose: a refresh inside ValidateAccessToken swaps the stored
        // token, so reading it earlier could return the rejected one.
        return CredentialsConfig.TwitchAuthToken.AccessToken;
    }

    public async Task<string> GetClientId()
    {
        return CredentialsConfig.TwitchClientId;
    }

    /// <summary>
    /// Follows the same validation path as GetAuthToken but returns the Helix user id saved
    /// alongside the token.
    /// </summary>
    public async Task<string> GetBroadcasterId()
    {
        if (CredentialsConfig.TwitchAuthToken == null)
        {
            return string.Empty;
        }

        // validate token
        if (!await ValidateAccessToken())
        {
            _logger.LogWarning(
                "Twitch access token invalid and attempt to Refresh it was unsuccessful");
            return string.Empty;
        }

        return CredentialsConfig.TwitchAuthToken.BroadcasterId;
    }

    /// <summary>
    /// Exchanges the callback code for tokens, then looks up the owning user so the token is stored
    /// together with name and id. Returns false if either request fails, and nothing is stored in
    /// that case.
    /// </summary>
    public async Task<bool> StartCodeExchange(string code)
    {
        using var client = new HttpClient();
        var requestData = new Dictionary<string, string>
        {
            { "client_id", CredentialsConfig.TwitchClientId },
            { "client_secret", "YOUR_TWITCH_CLIENT_SECRET" },
            { "code", code },
            { "grant_type", "authorization_code" },
            { "redirect_uri", "http://localhost:58869/api/account/twitch/callback" }
        };

        var form = new FormUrlEncodedContent(requestData);
        var response = await client.PostAsync($"{_twitchConfig.OAuthUrl}/token", form);

        if (response.IsSuccessStatusCode)
        {
            var json = await response.Content.ReadAsStringAsync();
            var tokenResponse = System.Text.Json.JsonSerializer.Deserialize<TwitchTokenResponse>(json);

            // Helix expects the token as Bearer plus a Client-Id header, while the validate
            // endpoint takes the same token with the OAuth scheme.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer",
                tokenResponse?.AccessToken);
            client.DefaultRequestHeaders.Add("Client-Id", CredentialsConfig.TwitchClientId);

            var userInfoResponse = await client.GetAsync($"{_twitchConfig.HelixUrl}/users");
            if (userInfoResponse.IsSuccessStatusCode)
            {
                var userInfoJson = await userInfoResponse.Content.ReadAsStringAsync();
                var userInfo =
                    System.Text.Json.JsonSerializer.Deserialize<TwitchUserResponse>(userInfoJson);

                // Helix /users with no query parameters returns the user who owns the token, so
                // the first entry is taken; a missing or empty list gives an empty name.
                var twitchUserName = userInfo?.Data?.FirstOrDefault()?.DisplayName ?? string.Empty;

                // Example: expires_in 14400 gives ValidUntil of now plus 14100 seconds. If
                // expires_in is missing, ExpiresIn stays 0 and ValidUntil lands 300 seconds in the
                // past, so the next ValidateAccessToken goes straight to refresh.
                CredentialsConfig.UpdateTwitchCredentials(new TwitchAuthToken
                {
                    AccessToken = tokenResponse?.AccessToken ?? string.Empty,
                    RefreshToken = tokenResponse?.RefreshToken ?? string.Empty,
                    ValidUntil = DateTime.UtcNow.AddSeconds((tokenResponse?.ExpiresIn ?? 0) -
                                                            300), // -300 sec to avoid expiration issues due to time delays
                    Scopes = tokenResponse?.Scopes ?? [],
                    DisplayName = twitchUserName,
                    BroadcasterId = userInfo?.Data?.FirstOrDefault()?.TwitchId ?? string.Empty
                });
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns null when no token is stored, or when the token fails validation and the follow-up
    /// check and refresh also fail; in that last case the stored credentials are cleared too.
    /// </summary>
    public async Task<TwitchStatusDTO?> GetConnectedStatus()
    {
        var twitchAuthToken = CredentialsConfig.TwitchAuthToken;
        if (twitchAuthToken == null)
        {
            return null;
        }

        //check if the bot credentials are valid
        using var client = new HttpClient();

        //Checks if current access Token is valid (needs to be sent as OAuth) and refreshes if needed
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("OAuth", twitchAuthToken.AccessToken);

        // Any non-success status counts as invalid here, whereas ValidateAccessToken, called next,
        // refreshes only on 401 or on local expiry.
        var response = await client.GetAsync($"{_twitchConfig.OAuthUrl}/validate");
        if (!response.IsSuccessStatusCode)
        {
            // invalid token; try to refresh, if still failing clear tokens
            var success = await ValidateAccessToken();
            //any credentials validation issues clear out credentials
            if (!success)
            {
                CredentialsConfig.ClearTwitchCredentials();
                return null;
            }
        }

        // Reads DisplayName from CredentialsConfig again rather than from twitchAuthToken, because
        // a refresh in the branch above may have replaced the stored token.
        var twitchConnectedStatusDto = new TwitchStatusDTO
        {
            Connected = true,
            DisplayName = CredentialsConfig.TwitchAuthToken.DisplayName
        };

        return twitchConnectedStatusDto;
    }

    /// <summary>
    /// Returns false when nothing is stored. Revoke responses are not inspected, so local
    /// credentials are cleared whatever Twitch answers.
    /// </summary>
    public async Task<bool> Disconnect()
    {
        var currentTokens = CredentialsConfig.TwitchAuthToken;
        if (currentTokens == null)
        {
            return false;
        }

        using var client = new HttpClient();

        await RevokeToken(client, currentTokens.AccessToken);

        // The refresh token is revoked only when one is stored; an empty string is skipped.
        if (!string.IsNullOrEmpty(currentTokens.RefreshToken))
        {
            await RevokeToken(client, currentTokens.RefreshToken);
        }

        CredentialsConfig.ClearTwitchCredentials();

        return true;
    }

    /// <summary>
    /// Posts client_id and the token as a form to /revoke and discards the response.
    /// </summary>
    private async Task RevokeToken(HttpClient client, string token)
    {
        var requestData = new Dictionary<string, string>
        {
            { "client_id", CredentialsConfig.TwitchClientId },
            { "token", token }
        };

        await client.PostAsync($"{_twitchConfig.OAuthUrl}/revoke", new FormUrlEncodedContent(requestData));
    }

    /// <summary>
    /// Returns false when no token is stored. A token past ValidUntil by the local clock goes to
    /// refresh without asking Twitch. Otherwise only a 401 from /validate triggers a refresh, and
    /// any other status, including server errors, returns true.
    /// </summary>
    private async Task<bool> ValidateAccessToken()
    {
        if (CredentialsConfig.TwitchAuthToken == null)
        {
            return false;
        }

        // Check if the token is expired
        if (CredentialsConfig.TwitchAuthToken.ValidUntil < DateTime.UtcNow)
        {
            return await TryRefreshWithLock();
        }

        using var client = new HttpClient();

        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("OAuth",
            CredentialsConfig.TwitchAuthToken.AccessToken);

        // This endpoint returns detailed token metadata if valid
        var response = await client.GetAsync($"{_twitchConfig.OAuthUrl}/validate");

        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            _logger.LogInformation("Twitch Access token reported as Unauthorized, attempting refresh...");
            return await TryRefreshWithLock();
        }

        return true;
    }

    private async Task<bool> TryRefreshWithLock()
    {
        // Captured before waiting, so that after the wait the method can tell whether another
        // caller stored a different token in the meantime.
        var rejectedToken = CredentialsConfig.TwitchAuthToken?.AccessToken;
        await _tokenSemaphore.WaitAsync();
        try
        {
            // A caller that waited here may find that an earlier holder already stored a fresh
            // token. Returning true at that point stops a second refresh from using a refresh
            // token that was just replaced. The token this caller found rejected does not count,
            // even with time left: Twitch refused it.
            if (CredentialsConfig.TwitchAuthToken != null &&
                CredentialsConfig.TwitchAuthToken.AccessToken != rejectedToken &&
                CredentialsConfig.TwitchAuthToken.ValidUntil > DateTime.UtcNow)
            {
                return true;
            }

            // Read inside the lock so it is the latest refresh token, which an earlier holder may
            // have replaced while this caller waited.
            var refreshToken = CredentialsConfig.TwitchAuthToken?.RefreshToken;
            if (string.IsNullOrEmpty(refreshToken))
            {
                return false;
            }

            // Success means RefreshAccessTokenAsync got both the token and the user info and
            // stored them. A null result leaves the old credentials in place.
            return await RefreshAccessTokenAsync(refreshToken) != null;
        }
        finally
        {
            _tokenSemaphore.Release();
        }
    }

    /// <summary>
    /// Uses the same two-step flow as StartCodeExchange but with the refresh_token grant. It
    /// returns the token response only after storing it, and returns null if either request fails.
    /// </summary>
    private async Task<TwitchTokenResponse?> RefreshAccessTokenAsync(string refreshToken)
    {
        using var client = new HttpClient();
        var requestData = new Dictionary<string, string>
        {
            { "client_id", CredentialsConfig.TwitchClientId },
            { "client_secret", "YOUR_TWITCH_CLIENT_SECRET" },
            { "grant_type", "refresh_token" },
            { "refresh_token", refreshToken }
        };

        var form = new FormUrlEncodedContent(requestData);
        var response = await client.PostAsync($"{_twitchConfig.OAuthUrl}/token", form);

        if (response.IsSuccessStatusCode)
        {
            var json = await response.Content.ReadAsStringAsync();
            var tokenResponse = System.Text.Json.JsonSerializer.Deserialize<TwitchTokenResponse>(json);

            client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", tokenResponse?.AccessToken);
            client.DefaultRequestHeaders.Add("Client-Id", CredentialsConfig.TwitchClientId);

            var userInfoResponse = await client.GetAsync($"{_twitchConfig.HelixUrl}/users");
            if (userInfoResponse.IsSuccessStatusCode)
            {
                var userInfoJson = await userInfoResponse.Content.ReadAsStringAsync();
                var userInfo =
                    System.Text.Json.JsonSerializer.Deserialize<TwitchUserResponse>(userInfoJson);

                var twitchUserName = userInfo?.Data?.FirstOrDefault()?.DisplayName ?? string.Empty;

                CredentialsConfig.UpdateTwitchCredentials(new TwitchAuthToken
                {
                    AccessToken = tokenResponse?.AccessToken ?? string.Empty,
                    RefreshToken = tokenResponse?.RefreshToken ?? string.Empty,
                    ValidUntil = DateTime.UtcNow.AddSeconds((tokenResponse?.ExpiresIn ?? 0) -
                                                            300), // -300 sec to avoid expiration issues due to time delays
                    Scopes = tokenResponse?.Scopes ?? [],
                    DisplayName = twitchUserName,
                    BroadcasterId = userInfo?.Data?.FirstOrDefault()?.TwitchId ?? string.Empty
                });
                return tokenResponse;
            }
        }

        return null;
    }

    /// <summary>
    /// Reads the stored display name without validating the token or making any network call, which
    /// is why it returns a completed Task instead of awaiting.
    /// </summary>
    public Task<string> GetBroadcasterUsername()
    {
        if (CredentialsConfig.TwitchAuthToken == null)
        {
            return Task.FromResult(string.Empty);
        }

        return Task.FromResult(CredentialsConfig.TwitchAuthToken.DisplayName ?? string.Empty);
    }

    /// <summary>
    /// Maps the JSON body of /token. Fields absent from the body keep their defaults: 0 for
    /// ExpiresIn, empty strings and an empty scope list.
    /// </summary>
    public class TwitchTokenResponse
    {
        [System.Text.Json.Serialization.JsonPropertyName("expires_in")]
        public int ExpiresIn { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("access_token")]
        public string AccessToken { get; set; } = string.Empty;

        [System.Text.Json.Serialization.JsonPropertyName("refresh_token")]
        public string RefreshToken { get; set; } = string.Empty;

        [System.Text.Json.Serialization.JsonPropertyName("scope")]
        public List<string> Scopes { get; set; } = [];
    }

    /// <summary>
    /// Helix wraps results in a data array; Data is null when that field is absent, and the callers
    /// guard for that case.
    /// </summary>
    public class TwitchUserResponse
    {
        [System.Text.Json.Serialization.JsonPropertyName("data")]
        public List<TwitchUserDTO>? Data { get; set; }
    }

    /// <summary>
    /// One user entry from Helix /users; its id is stored as BroadcasterId and its display name as
    /// DisplayName.
    /// </summary>
    public class TwitchUserDTO
    {
        [System.Text.Json.Serialization.JsonPropertyName("display_name")]
        public string? DisplayName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("profile_image_url")]
        public string? ProfileImageUrl { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public string? TwitchId { get; set; }
    }
}
