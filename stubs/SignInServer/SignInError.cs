// Stand-in for the sign-in service: a refusal of the service, with the error type its clients
// tell apart (as the user pool names them) and the message a user sees.
namespace SignInServer;

public sealed class SignInError(string type, string message) : Exception(message)
{
    public string Type { get; } = type;
}
