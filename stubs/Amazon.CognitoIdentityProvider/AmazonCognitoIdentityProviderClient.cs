// Stand-in for the Cognito user pool's SDK client (AWSSDK.CognitoIdentityProvider is not served by
// the registry): sends InitiateAuth to the user pool at the SDK's endpoint setting
// (AWS_ENDPOINT_URL_COGNITO_IDENTITY_PROVIDER), which README's sign-in server stand-in serves.
using Amazon.CognitoIdentityProvider.Model;
using Amazon.Runtime;
using Amazon.Runtime.Internal;

namespace Amazon.CognitoIdentityProvider;

public class AmazonCognitoIdentityProviderClient(RegionEndpoint region)
{
    private readonly Uri _endpoint = AwsJsonClient.Endpoint("COGNITO_IDENTITY_PROVIDER", $"https://cognito-idp.{region.SystemName}.amazonaws.com/");

    public Task<InitiateAuthResponse> InitiateAuthAsync(InitiateAuthRequest request, CancellationToken cancellationToken = default) =>
        AwsJsonClient.PostAsync<InitiateAuthResponse>(_endpoint, "AWSCognitoIdentityProviderService.InitiateAuth", request, Refusal, cancellationToken);

    private static Exception Refusal(string type, string message) => type switch
    {
        "NotAuthorizedException" => new NotAuthorizedException(message),
        "UserNotConfirmedException" => new UserNotConfirmedException(message),
        "UserNotFoundException" => new UserNotFoundException(message),
        _ => new AmazonServiceException(message)
    };
}
