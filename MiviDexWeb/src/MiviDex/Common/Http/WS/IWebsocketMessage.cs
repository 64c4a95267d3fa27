namespace MiviDex.Common.Http.WS;

/// <summary>
/// A JSON message sent over the overlay and UI WebSocket channels. Type is the discriminator on the
/// wire: clients switch on it, and received messages are matched to their class by it (see
/// <see cref="WebsocketMessageCollection"/>).
/// </summary>
public interface IWebsocketMessage
{
    string Type { get; }
}
