// Stand-in for the AWSSDK.CognitoIdentityProvider model (not served by the registry): the members
// the program uses.
namespace Amazon.CognitoIdentityProvider.Model;

public class InitiateAuthResponse
{
    public AuthenticationResultType? AuthenticationResult { get; set; }
}
