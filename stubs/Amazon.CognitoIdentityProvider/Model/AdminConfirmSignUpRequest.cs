// Stand-in for the AWSSDK.CognitoIdentityProvider model (not served by the registry): the members
// the program and the user pool stand-in use.
namespace Amazon.CognitoIdentityProvider.Model;

public class AdminConfirmSignUpRequest
{
    public string Username { get; set; } = string.Empty;
}
