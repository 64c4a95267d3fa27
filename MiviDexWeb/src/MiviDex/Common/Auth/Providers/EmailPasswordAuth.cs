using Amazon;
using Amazon.CognitoIdentityProvider;
using Amazon.CognitoIdentityProvider.Model;
using MiviDex.Common.Auth.Config;

namespace MiviDex.Common.Auth.Providers;

/// <summary>
/// Email and password sign-in against the Cognito user pool (USER_PASSWORD_AUTH). An unconfirmed
/// account surfaces as <see cref="UserNotConfirmedException"/>; a wrong email or password as false.
/// </summary>
public class EmailPasswordAuth
{
    /// <summary>
    /// The login provider key of the user pool, as stored in <see cref="CredentialsConfig.AuthProvider"/>.
    /// </summary>
    public const string ProviderName = "cognito-idp.eu-central-1.amazonaws.com/USER_POOL_ID";

    private const string UserPoolClientId = "USER_POOL_CLIENT_ID";

    private readonly ILogger<EmailPasswordAuth> _logger;
    private readonly AmazonCognitoIdentityProviderClient _client = new(RegionEndpoint.EUCentral1);

    public EmailPasswordAuth(ILogger<EmailPasswordAuth> logger)
    {
        _logger = logger;
    }

    public async Task<bool> RequestLogin(CredentialsConfig credentials, string email, string password, CancellationToken cancellationToken)
    {
        InitiateAuthResponse response;
        try
        {
            response = await _client.InitiateAuthAsync(new InitiateAuthRequest
            {
                AuthFlow = AuthFlowType.USER_PASSWORD_AUTH,
                ClientId = UserPoolClientId,
                AuthParameters = { ["USERNAME"] = email, ["PASSWORD"] = password }
            }, cancellationToken);
        }
        catch (Exception ex) when (ex is NotAuthorizedException or UserNotFoundException)
        {
            _logger.LogInformation("Email sign-in refused: {Reason}", ex.Message);
            return false;
        }

        var result = response.AuthenticationResult;
        if (result is null)
            return false;

        credentials.SetSession(ProviderName, result.IdToken, result.AccessToken, result.RefreshToken,
            DateTime.UtcNow.AddSeconds(result.ExpiresIn), new UserInfo { Email = email, Name = email });
        return true;
    }

    /// <summary>
    /// Renews the tokens of a user pool session with its refresh token; false when the pool refuses it.
    /// </summary>
    public async Task<bool> RefreshSession(CredentialsConfig credentials, CancellationToken cancellationToken)
    {
        if (string.IsNullOrEmpty(credentials.RefreshToken))
            return false;

        try
        {
            var response = await _client.InitiateAuthAsync(new InitiateAuthRequest
            {
                AuthFlow = AuthFlowType.REFRESH_TOKEN_AUTH,
                ClientId = UserPoolClientId,
                AuthParameters = { ["REFRESH_TOKEN"] = credentials.RefreshToken }
            }, cancellationToken);
            if (response.AuthenticationResult is not { } result)
                return false;
            credentials.UpdateTokens(result.IdToken, result.AccessToken, DateTime.UtcNow.AddSeconds(result.ExpiresIn));
            return true;
        }
        catch (NotAuthorizedException ex)
        {
            _logger.LogWarning("User pool refused the refresh token: {Reason}", ex.Message);
            return false;
        }
    }
}
