using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Serialization;
using MiviDex.Common.Auth.Config;

namespace MiviDex.Common.Auth.Providers;

/// <summary>
/// Google sign-in in the system browser (OAuth 2 authorization code with PKCE and a loopback
/// redirect). The id token it gets is the Cognito login for "accounts.google.com".
/// </summary>
public class GoogleOAuth
{
    /// <summary>
    /// The Cognito login key under which the Google id token is stored and later handed to the
    /// identity pool.
    /// </summary>
    public const string ProviderName = "accounts.google.com";

    private const string ClientId = "GOOGLE_OAUTH_CLIENT_ID";
    private const string AuthorizationEndpoint = "https://accounts.google.com/o/oauth2/v2/auth";
    private const string TokenEndpoint = "https://oauth2.googleapis.com/token";

    private readonly ILogger<GoogleOAuth> _logger;
    private readonly IHttpClientFactory _httpClientFactory;

    public GoogleOAuth(ILogger<GoogleOAuth> logger, IHttpClientFactory httpClientFactory)
    {
        _logger = logger;
        _httpClientFactory = httpClientFactory;
    }

    public async Task RequestLogin(CredentialsConfig credentials, CancellationToken cancellationToken)
    {
        // The same redirect string goes into the authorization URL and the token exchange, and
        // both must match exactly. The port comes from binding loopback port 0 and releasing it.
        var redirectUri = $"http://127.0.0.1:{GetFreePort()}/";
        // 32 random bytes are 44 base64 characters with one "=", so the verifier is 43 characters
        // once the padding is trimmed.
        var verifier = Base64Url(RandomNumberGenerator.GetBytes(32));
        // S256 challenge: base64url of SHA-256 over the ASCII verifier. Only the token request
        // sends the verifier itself.
        var challenge = Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)));
        // Ties the redirect to this request; a redirect carrying any other state is rejected
        // below.
        var state = Base64Url(RandomNumberGenerator.GetBytes(16));

        using var listener = new HttpListener();
        listener.Prefixes.Add(redirectUri);
        listener.Start();

        var authorizationUrl = $"{AuthorizationEndpoint}?response_type=code&scope=openid%20email%20profile" +
                               $"&client_id={ClientId}&redirect_uri={Uri.EscapeDataString(redirectUri)}" +
                               $"&code_challenge={challenge}&code_challenge_method=S256&state={state}";
        Process.Start(new ProcessStartInfo(authorizationUrl) { UseShellExecute = true });

        // Waits for the single browser redirect. Cancelling abandons the wait, and disposing the
        // listener stops it.
        var context = await listener.GetContextAsync().WaitAsync(cancellationToken);
        var code = context.Request.QueryString["code"];
        var returnedState = context.Request.QueryString["state"];
        // The browser gets the same page whether or not sign-in worked; the code and state are
        // checked only after the reply is closed.
        context.Response.StatusCode = 200;
        await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes("You can close this window."), cancellationToken);
        context.Response.Close();

        // A declined sign-in comes back without a code. Both failures end without a session and
        // without an exception.
        if (string.IsNullOrEmpty(code) || returnedState != state)
        {
            _logger.LogWarning("Google sign-in returned no code or a wrong state.");
            return;
        }

        using var client = _httpClientFactory.CreateClient("public-api");
        using var response = await client.PostAsync(TokenEndpoint, new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["grant_type"] = "authorization_code",
            ["code"] = code,
            ["client_id"] = ClientId,
            ["redirect_uri"] = redirectUri,
            ["code_verifier"] = verifier
        }), cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            _logger.LogWarning("Google token exchange answered {StatusCode}", response.StatusCode);
            return;
        }

        var tokens = await response.Content.ReadFromJsonAsync<TokenResponse>(cancellationToken);
        if (string.IsNullOrEmpty(tokens?.IdToken))
            return;

        // Expiry is computed on the local clock at receipt: expires_in 3600 gives now plus one
        // hour.
        credentials.SetSession(ProviderName, tokens.IdToken, tokens.AccessToken, tokens.RefreshToken,
            DateTime.UtcNow.AddSeconds(tokens.ExpiresIn), null);
    }

    private static int GetFreePort()
    {
        using var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        return ((IPEndPoint)socket.LocalEndpoint).Port;
    }

    /// <summary>
    /// Unpadded base64url: "+" becomes "-", "/" becomes "_", and trailing "=" are dropped.
    /// </summary>
    private static string Base64Url(byte[] bytes) =>
        Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private sealed class TokenResponse
    {
        [JsonPropertyName("id_token")] public string? IdToken { get; set; }
        [JsonPropertyName("access_token")] public string? AccessToken { get; set; }
        [JsonPropertyName("refresh_token")] public string? RefreshToken { get; set; }
        /// <summary>
        /// Stays 0 when the field is absent, which makes the stored session expire at once.
        /// </summary>
        [JsonPropertyName("expires_in")] public int ExpiresIn { get; set; }
    }
}
