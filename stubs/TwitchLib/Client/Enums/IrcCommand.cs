// Stand-in for TwitchLib (not served here): the IRC commands the chat client acts on.
namespace TwitchLib.Client.Enums;

public enum IrcCommand
{
    Unknown,
    PrivMsg,
    Ping
}
