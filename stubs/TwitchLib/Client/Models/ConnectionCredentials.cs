// Stand-in for TwitchLib (not served here): the login a chat client signs in to chat with.
namespace TwitchLib.Client.Models;

public class ConnectionCredentials
{
    public ConnectionCredentials(string twitchUsername, string twitchOAuth)
    {
        // Chat logins are lower case; the chat server wants the token in "oauth:" form.
        TwitchUsername = twitchUsername.ToLowerInvariant();
        TwitchOAuth = twitchOAuth.StartsWith("oauth:", StringComparison.Ordinal) ? twitchOAuth : "oauth:" + twitchOAuth;
    }

    public string TwitchUsername { get; }
    public string TwitchOAuth { get; }
}
