// Stand-in for the AWSSDK.CognitoIdentityProvider model (not served by the registry): the members
// the program uses.
namespace Amazon.CognitoIdentityProvider.Model;

public class AuthenticationResultType
{
    public string IdToken { get; set; } = string.Empty;
    public string AccessToken { get; set; } = string.Empty;
    public string? RefreshToken { get; set; }
    public int ExpiresIn { get; set; }
}
