// Stand-in for the Cognito user pool service and its SDK client (AWSSDK.CognitoIdentityProvider is
// not served by the registry). The pool is not rebuilt: this keeps an in-process user list that
// only a test's own SignUpAsync/AdminConfirmSignUpAsync fills, checks passwords against it and
// issues opaque tokens. It knows nothing of plans or features.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using Amazon.CognitoIdentityProvider.Model;

namespace Amazon.CognitoIdentityProvider;

public class AmazonCognitoIdentityProviderClient
{
    private const int TokenLifetimeSeconds = 3600;

    private sealed record PoolUser(string Password, bool Confirmed);

    private static readonly ConcurrentDictionary<string, PoolUser> Users = new(StringComparer.OrdinalIgnoreCase);
    private static readonly ConcurrentDictionary<string, string> RefreshTokens = new();

    public Task<SignUpResponse> SignUpAsync(SignUpRequest request, CancellationToken cancellationToken = default)
    {
        if (!Users.TryAdd(request.Username, new PoolUser(request.Password, false)))
            throw new UsernameExistsException("An account with the given email already exists.");
        return Task.FromResult(new SignUpResponse { UserConfirmed = false });
    }

    public Task<AdminConfirmSignUpResponse> AdminConfirmSignUpAsync(AdminConfirmSignUpRequest request, CancellationToken cancellationToken = default)
    {
        if (!Users.TryGetValue(request.Username, out var user))
            throw new UserNotFoundException("User does not exist.");
        Users[request.Username] = user with { Confirmed = true };
        return Task.FromResult(new AdminConfirmSignUpResponse());
    }

    public Task<InitiateAuthResponse> InitiateAuthAsync(InitiateAuthRequest request, CancellationToken cancellationToken = default)
    {
        string username;
        if (request.AuthFlow == AuthFlowType.REFRESH_TOKEN_AUTH)
        {
            if (!request.AuthParameters.TryGetValue("REFRESH_TOKEN", out var refreshToken)
                || !RefreshTokens.TryGetValue(refreshToken, out username!))
                throw new NotAuthorizedException("Invalid Refresh Token.");
            return Task.FromResult(new InitiateAuthResponse { AuthenticationResult = IssueTokens(username, null) });
        }

        request.AuthParameters.TryGetValue("USERNAME", out username!);
        request.AuthParameters.TryGetValue("PASSWORD", out var password);
        if (username is null || !Users.TryGetValue(username, out var user) || user.Password != password)
            throw new NotAuthorizedException("Incorrect username or password.");
        if (!user.Confirmed)
            throw new UserNotConfirmedException("User is not confirmed.");

        var newRefreshToken = NewToken();
        RefreshTokens[newRefreshToken] = username;
        return Task.FromResult(new InitiateAuthResponse { AuthenticationResult = IssueTokens(username, newRefreshToken) });
    }

    private static AuthenticationResultType IssueTokens(string username, string? refreshToken) => new()
    {
        IdToken = NewToken(),
        AccessToken = NewToken(),
        RefreshToken = refreshToken,
        ExpiresIn = TokenLifetimeSeconds
    };

    private static string NewToken() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
}
