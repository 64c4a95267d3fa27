using MiviDex.Common.Http.WS;
using MiviDex.Web.Services;

namespace MiviDex.Web.Websocket.Messages.UI
{
    /// <summary>
    /// WebSocket message for custom overlay DevServer console logs.
    /// </summary>
    public class CustomOverlayDevServerLogMessage : IWebsocketMessage
    {
        public string Type => "custom-overlay-devserver-log";
        public string OverlayId { get; set; }
        public DevServerLogEntry Entry { get; set; }
    }
}
