// Stand-in for TwitchLib (not served here): the argument of the chat client's message event.
using TwitchLib.Client.Models;

namespace TwitchLib.Client.Events;

public class OnMessageReceivedArgs : EventArgs
{
    public OnMessageReceivedArgs(ChatMessage chatMessage)
    {
        ChatMessage = chatMessage;
    }

    public ChatMessage ChatMessage { get; }
}
