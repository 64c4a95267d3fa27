// Stand-in for the Cognito identity pool and the SDK's CognitoAWSCredentials (AWSSDK.CognitoIdentity
// is not served by the registry). The identity pool is not rebuilt and is never connected here:
// it holds the logins it is given, and asking it for an identity or credentials fails the way a
// pool that refuses the logins does.
using Amazon.CognitoIdentity.Model;
using Amazon.Runtime;

namespace Amazon.CognitoIdentity;

public class CognitoAWSCredentials : AWSCredentials
{
    private readonly Dictionary<string, string> _logins = new();

    public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
    {
        IdentityPoolId = identityPoolId;
    }

    public string IdentityPoolId { get; }

    public void AddLogin(string providerName, string token) => _logins[providerName] = token;

    public void RemoveLogin(string providerName) => _logins.Remove(providerName);

    public void Clear() => _logins.Clear();

    public Task<string> GetIdentityIdAsync() => Task.FromException<string>(NotConnected());

    public override ImmutableCredentials GetCredentials() => throw NotConnected();

    public override Task<ImmutableCredentials> GetCredentialsAsync() => Task.FromException<ImmutableCredentials>(NotConnected());

    private NotAuthorizedException NotConnected() =>
        new($"The identity pool {IdentityPoolId} is not connected ({_logins.Count} logins given).");
}
