// Stand-in for the AWSSDK.CognitoIdentity model (not served by the registry): thrown when the
// identity pool refuses the logins it was given.
namespace Amazon.CognitoIdentity.Model;

public class NotAuthorizedException(string message) : Exception(message);
