// Stand-in for the AWSSDK.CognitoIdentityProvider model (not served by the registry): the members
// the program uses.
namespace Amazon.CognitoIdentityProvider;

public enum AuthFlowType
{
    USER_PASSWORD_AUTH,
    REFRESH_TOKEN_AUTH,
}
