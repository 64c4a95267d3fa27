using Amazon;
using Amazon.CognitoIdentity;

namespace MiviDex.Common.Auth.Services;

/// <summary>
/// The one AWS credential source of the program: the Cognito identity pool, federated with the
/// login of the signed-in session (its provider key and id token).
/// </summary>
public class FederatedCognitoCredentials : CognitoAWSCredentials
{
    private readonly ILogger<FederatedCognitoCredentials> _logger;

    public FederatedCognitoCredentials(string identityPoolId, RegionEndpoint region, ILogger<FederatedCognitoCredentials> logger)
        : base(identityPoolId, region)
    {
        _logger = logger;
    }

    /// <summary>
    /// Replaces any earlier login, so the credentials always belong to the current session.
    /// </summary>
    public void SetLogin(string providerName, string idToken)
    {
        Clear();
        AddLogin(providerName, idToken);
        _logger.LogDebug("Cognito federation login set for {Provider}", providerName);
    }
}
