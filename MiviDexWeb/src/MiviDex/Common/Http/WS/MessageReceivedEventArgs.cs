namespace MiviDex.Common.Http.WS;

/// <summary>
/// A message a client sent, already deserialized into the class registered for its type.
/// </summary>
public class MessageReceivedEventArgs : EventArgs
{
    public MessageReceivedEventArgs(IWebsocketMessage message, Type messageType)
    {
        Message = message;
        MessageType = messageType;
    }

    public IWebsocketMessage Message { get; }

    public Type MessageType { get; }
}
