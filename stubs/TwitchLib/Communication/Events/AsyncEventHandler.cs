// Stand-in for TwitchLib (not served here): the awaited event handler shape of the chat client's
// events.
namespace TwitchLib.Communication.Events;

public delegate Task AsyncEventHandler<in TEventArgs>(object? sender, TEventArgs e);
