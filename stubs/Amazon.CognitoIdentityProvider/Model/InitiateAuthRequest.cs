// Stand-in for the AWSSDK.CognitoIdentityProvider model (not served by the registry): the members
// the program uses.
namespace Amazon.CognitoIdentityProvider.Model;

public class InitiateAuthRequest
{
    public AuthFlowType AuthFlow { get; set; }
    public string ClientId { get; set; } = string.Empty;
    public Dictionary<string, string> AuthParameters { get; set; } = new();
}
