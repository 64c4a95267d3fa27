// Stand-in for TwitchLib (not served here): one chat message read from a PRIVMSG line.
namespace TwitchLib.Client.Models;

public class ChatMessage
{
    public ChatMessage(string userId, string username, string channel, string message)
    {
        UserId = userId;
        Username = username;
        Channel = channel;
        Message = message;
    }

    /// <summary>
    /// The sender's account id (the "user-id" tag), stable across renames.
    /// </summary>
    public string UserId { get; }
    public string Username { get; }
    public string Channel { get; }
    public string Message { get; }
}
