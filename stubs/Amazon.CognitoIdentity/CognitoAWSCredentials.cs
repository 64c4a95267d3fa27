// Stand-in for the SDK's CognitoAWSCredentials (AWSSDK.CognitoIdentity is not served by the
// registry): asks the identity pool at the SDK's endpoint setting (AWS_ENDPOINT_URL_COGNITO_IDENTITY),
// which README's sign-in server stand-in serves, for the identity of the logins it holds and for
// temporary AWS credentials; both are kept until the logins change or the credentials expire.
using System.Text.Json;
using Amazon.CognitoIdentity.Model;
using Amazon.Runtime;
using Amazon.Runtime.Internal;

namespace Amazon.CognitoIdentity;

public class CognitoAWSCredentials : AWSCredentials
{
    private readonly Dictionary<string, string> _logins = new();
    private readonly Uri _endpoint;
    private readonly SemaphoreSlim _lock = new(1, 1);
    private string? _issuedFor;
    private string? _identityId;
    private ImmutableCredentials? _credentials;
    private DateTime _expiration;

    public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
    {
        IdentityPoolId = identityPoolId;
        _endpoint = AwsJsonClient.Endpoint("COGNITO_IDENTITY", $"https://cognito-identity.{region.SystemName}.amazonaws.com/");
    }

    public string IdentityPoolId { get; }

    public void AddLogin(string providerName, string token)
    {
        lock (_logins) _logins[providerName] = token;
    }

    public void RemoveLogin(string providerName)
    {
        lock (_logins) _logins.Remove(providerName);
    }

    public void Clear()
    {
        lock (_logins) _logins.Clear();
    }

    public async Task<string> GetIdentityIdAsync() => (await IssueAsync()).IdentityId;

    public override ImmutableCredentials GetCredentials() => GetCredentialsAsync().GetAwaiter().GetResult();

    public override async Task<ImmutableCredentials> GetCredentialsAsync() => (await IssueAsync()).Credentials;

    private async Task<(string IdentityId, ImmutableCredentials Credentials)> IssueAsync()
    {
        Dictionary<string, string> logins;
        lock (_logins) logins = new Dictionary<string, string>(_logins);
        var loginsKey = string.Join('\n', logins.OrderBy(l => l.Key).Select(l => l.Key + "=" + l.Value));

        await _lock.WaitAsync();
        try
        {
            if (_issuedFor == loginsKey && _credentials != null && _expiration > DateTime.UtcNow.AddMinutes(1))
                return (_identityId!, _credentials);

            var id = await AwsJsonClient.PostAsync<JsonElement>(_endpoint, "AWSCognitoIdentityService.GetId",
                new { IdentityPoolId, Logins = logins }, Refusal, CancellationToken.None);
            var identityId = id.GetProperty("IdentityId").GetString()!;
            var issued = await AwsJsonClient.PostAsync<JsonElement>(_endpoint, "AWSCognitoIdentityService.GetCredentialsForIdentity",
                new { IdentityId = identityId, Logins = logins }, Refusal, CancellationToken.None);
            var credentials = issued.GetProperty("Credentials");
            _credentials = new ImmutableCredentials(credentials.GetProperty("AccessKeyId").GetString(),
                credentials.GetProperty("SecretKey").GetString(), credentials.GetProperty("SessionToken").GetString());
            _expiration = DateTimeOffset.FromUnixTimeSeconds(credentials.GetProperty("Expiration").GetInt64()).UtcDateTime;
            _identityId = identityId;
            _issuedFor = loginsKey;
            return (identityId, _credentials);
        }
        finally
        {
            _lock.Release();
        }
    }

    /// <summary>
    /// Every other error type becomes a plain AmazonServiceException in this stub, unlike the SDK,
    /// which throws typed exceptions such as ResourceNotFoundException.
    /// </summary>
    private static Exception Refusal(string type, string message) =>
        type == "NotAuthorizedException" ? new NotAuthorizedException(message) : new AmazonServiceException(message);
}
