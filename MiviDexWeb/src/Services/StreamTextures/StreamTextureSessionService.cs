/*
 * Manages WebRTC stream sessions for named assets, in two directions. In the WHIP direction, the
 * service hands out random endpoint tokens and passes incoming SDP offers to
 * StreamTextureConnector. In the WHEP direction, it asks the connector for an offer, posts that
 * offer to a remote endpoint and applies the answer it gets back. The two dictionaries are shared
 * state: one maps tokens to assets, the other maps assets to live sessions. CloseAssetAsync is the
 * single teardown path that clears an active session, and the start methods call it first so that
 * an asset has at most one tracked session.
 */
using Farsight.Auth;
using NordeTecIPC.LeagueBroadcast.Commands;
using Farsight.BBObject;
using Microsoft.AspNetCore.WebUtilities;
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;

namespace MiviDex.Web.Services.StreamTextures;

public sealed class StreamTextureSessionService(
    IHttpClientFactory httpClientFactory,
    IFeatureProvider featureProvider,
    ILogger<StreamTextureSessionService> logger)
{
    /// <summary>
    /// Keyed by the 48-character lowercase hex token embedded in the endpoint path.
    /// </summary>
    private readonly ConcurrentDictionary<string, WhipRegistration> _whipRegistrations = new();
    /// <summary>
    /// Keyed by asset name, so starting a new session for an asset replaces the entry for the
    /// previous one.
    /// </summary>
    private readonly ConcurrentDictionary<string, ActiveSession> _activeSessions = new();

    public string CreateWhipEndpoint(string assetName, bool proOnly)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(assetName);
        // Drops any earlier token for the same asset, so only the newest endpoint for that asset
        // resolves. Removing entries while enumerating a ConcurrentDictionary is permitted.
        foreach (var pair in _whipRegistrations)
        {
            if (pair.Value.AssetName == assetName)
                _whipRegistrations.TryRemove(pair.Key, out _);
        }

        // 24 random bytes give 48 hex characters.
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
        _whipRegistrations[token] = new WhipRegistration(assetName, proOnly);
        return $"/api/streams/whip/{token}";
    }

    public async Task<string> AcceptWhipOfferAsync(string token, string sdpOffer)
    {
        // The token is not removed here, so the same endpoint can accept a later offer. That later
        // offer first tears down the earlier session.
        if (!_whipRegistrations.TryGetValue(token, out var registration))
            throw new KeyNotFoundException("Unknown or expired WHIP endpoint.");

        RequirePro(registration.ProOnly);
        await CloseAssetAsync(registration.AssetName);
        var result = await StreamTextureConnector.SendSDPOfferAsync(registration.AssetName, sdpOffer);
        if (result?.Success != true || string.IsNullOrWhiteSpace(result.SDPAnswer))
        {
            await StreamTextureConnector.CloseSessionAsync(registration.AssetName);
            throw new InvalidOperationException(result?.Error ?? "The renderer did not accept the WHIP offer.");
        }

        // WHIP sessions store no delete URI, so CloseAssetAsync skips the remote DELETE for them
        // and only closes the connector session.
        _activeSessions[registration.AssetName] = new ActiveSession(null, null, registration.ProOnly);
        return result.SDPAnswer;
    }

    public async Task StartWhepAsync(string assetName, string endpointUrl, string? bearerToken, bool proOnly)
    {
        RequirePro(proOnly);
        var endpoint = ResolveWhepEndpoint(endpointUrl, bearerToken);
        await CloseAssetAsync(assetName);
        var result = await StreamTextureConnector.CreateSDPOfferAsync(assetName);
        // Retries only while the connector reports exactly "not a stream texture"
        // (case-insensitive), waiting 100 ms between tries. With up to 20 retries, that is about 2
        // seconds. Any other error ends the loop at once.
        for (var attempt = 0; attempt < 20 && result?.Success != true && string.Equals(result?.Error, "not a stream texture", StringComparison.OrdinalIgnoreCase); attempt++)
        {
            await Task.Delay(100);
            result = await StreamTextureConnector.CreateSDPOfferAsync(assetName);
        }

        if (result?.Success != true || string.IsNullOrWhiteSpace(result.SDPAnswer))
        {
            await StreamTextureConnector.CloseSessionAsync(assetName);
            throw new InvalidOperationException(result?.Error ?? "The renderer did not create a WHEP offer.");
        }

        try
        {
            // The 15-second budget covers both sending the request and reading the response body.
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(15));
            using var content = new StringContent(result.SDPAnswer, System.Text.Encoding.UTF8);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/sdp");
            using var request = new HttpRequestMessage(HttpMethod.Post, endpoint.Uri) { Content = content };
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/sdp"));
            if (!string.IsNullOrWhiteSpace(endpoint.BearerToken))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", endpoint.BearerToken);

            var client = httpClientFactory.CreateClient();
            using var response = await client.SendAsync(request, timeout.Token);
            // The body is read before the status is checked, but it is used only on success.
            var answer = await response.Content.ReadAsStringAsync(timeout.Token);
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException($"WHEP endpoint returned {(int)response.StatusCode} {response.ReasonPhrase}.");
            if (string.IsNullOrWhiteSpace(answer))
                throw new InvalidOperationException("WHEP endpoint did not return an SDP answer.");
            var applied = await StreamTextureConnector.ApplySDPAnswerAsync(assetName, answer);
            if (!applied)
                throw new InvalidOperationException("The renderer rejected the WHEP SDP answer.");

            // A relative Location header is resolved against the endpoint URI, and the result is
            // kept as the teardown target. With no Location header, no remote DELETE is sent
            // later.
            var deleteUri = response.Headers.Location is null ? null : new Uri(endpoint.Uri, response.Headers.Location);
            _activeSessions[assetName] = new ActiveSession(deleteUri, endpoint.BearerToken, proOnly);
        }
        catch (Exception ex)
        {
            await StreamTextureConnector.CloseSessionAsync(assetName);
            ExceptionDispatchInfo.Capture(ex).Throw();
        }
    }

    public Task<StreamTextureConnector.StreamStatusResult?> GetStatusAsync(string assetName) =>
        StreamTextureConnector.GetStatusAsync(assetName);

    public async Task CloseWhipAsync(string token)
    {
        if (_whipRegistrations.TryRemove(token, out var registration))
            await CloseAssetAsync(registration.AssetName);
    }

    /// <summary>
    /// Removes the tracked session first and then makes a best-effort DELETE with a 5-second
    /// timeout. Errors from that DELETE are only logged. The connector session is closed even when
    /// no session was tracked.
    /// </summary>
    public async Task CloseAssetAsync(string assetName)
    {
        if (_activeSessions.TryRemove(assetName, out var session) && session.DeleteUri is not null)
        {
            try
            {
                using var request = new HttpRequestMessage(HttpMethod.Delete, session.DeleteUri);
                if (!string.IsNullOrWhiteSpace(session.BearerToken))
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", session.BearerToken);
                using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                var client = httpClientFactory.CreateClient();
                using var response = await client.SendAsync(request, timeout.Token);
            }
            catch (Exception ex)
            {
                logger.LogDebug(ex, "Failed to notify the remote stream endpoint during teardown");
            }
        }

        await StreamTextureConnector.CloseSessionAsync(assetName);
    }

    public async Task CloseProSessionsAsync()
    {
        // Snapshots the keys before awaiting, because CloseAssetAsync removes entries from the
        // dictionary being filtered.
        var assets = _activeSessions.Where(pair => pair.Value.ProOnly).Select(pair => pair.Key).ToList();
        foreach (var asset in assets)
            await CloseAssetAsync(asset);

        // Pro-only WHIP tokens are revoked without awaiting anything, since they have no connector
        // session of their own.
        foreach (var pair in _whipRegistrations)
        {
            if (pair.Value.ProOnly)
                _whipRegistrations.TryRemove(pair.Key, out _);
        }
    }

    public async Task CloseByPrefixAsync(string assetPrefix)
    {
        // Matching is ordinal and case-sensitive, and an empty prefix closes every active session.
        var assets = _activeSessions.Keys.Where(assetName => assetName.StartsWith(assetPrefix, StringComparison.Ordinal)).ToList();
        foreach (var asset in assets)
            await CloseAssetAsync(asset);
    }

    /// <summary>
    /// Accepts only absolute http or https URLs. For the vdo.ninja host and its subdomains, a whep
    /// query parameter that holds an absolute URI replaces the address. A wheptoken parameter
    /// supplies the bearer token only when the caller passed none. If no usable whep value exists,
    /// a view, push or whip parameter marks the link as an unsupported viewer link. Any other URL
    /// is used unchanged.
    /// </summary>
    internal static WhepEndpoint ResolveWhepEndpoint(string endpointUrl, string? bearerToken)
    {
        if (!Uri.TryCreate(endpointUrl, UriKind.Absolute, out var uri) ||
            (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
        {
            throw new ArgumentException("A valid HTTP or HTTPS WHEP endpoint is required.", nameof(endpointUrl));
        }

        if (uri.Host.Equals("vdo.ninja", StringComparison.OrdinalIgnoreCase) ||
            uri.Host.EndsWith(".vdo.ninja", StringComparison.OrdinalIgnoreCase))
        {
            var query = QueryHelpers.ParseQuery(uri.Query);
            if (query.TryGetValue("whep", out var whepEndpoint) &&
                Uri.TryCreate(whepEndpoint.FirstOrDefault(), UriKind.Absolute, out var directEndpoint))
            {
                var token = bearerToken;
                if (string.IsNullOrWhiteSpace(token) && query.TryGetValue("wheptoken", out var embeddedToken))
                    token = embeddedToken.FirstOrDefault();
                return ValidateResolvedEndpoint(directEndpoint, token);
            }

            if (query.ContainsKey("view") || query.ContainsKey("push") || query.ContainsKey("whip"))
            {
                throw new ArgumentException(
                    "VDO.Ninja viewer links are browser signaling links. Use a URL containing &whep=<endpoint> or a direct WHEP endpoint.",
                    nameof(endpointUrl));
            }
        }

        return ValidateResolvedEndpoint(uri, bearerToken);
    }

    /// <summary>
    /// This check is needed for the embedded whep value, which only had to be absolute and could
    /// carry any scheme.
    /// </summary>
    private static WhepEndpoint ValidateResolvedEndpoint(Uri endpoint, string? bearerToken)
    {
        if (endpoint.Scheme != Uri.UriSchemeHttp && endpoint.Scheme != Uri.UriSchemeHttps)
            throw new ArgumentException("The resolved WHEP endpoint must use HTTP or HTTPS.");
        return new WhepEndpoint(endpoint, bearerToken);
    }

    /// <summary>
    /// Non-Pro requests pass whatever the feature state. Pro requests need the Pro feature.
    /// </summary>
    private void RequirePro(bool proOnly)
    {
        if (proOnly && !featureProvider.HasFeature(Feature.Pro))
            throw new UnauthorizedAccessException("This stream requires the Pro tier.");
    }

    private sealed record WhipRegistration(string AssetName, bool ProOnly);
    private sealed record ActiveSession(Uri? DeleteUri, string? BearerToken, bool ProOnly);
}
