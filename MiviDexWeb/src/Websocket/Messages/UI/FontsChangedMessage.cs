/*
 * Lists available font names as "fonts-changed"; Fonts starts as an empty array.
 */
using MiviDex.Common.Http.WS;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class FontsChangedMessage : IWebsocketMessage
    {
        public string Type => "fonts-changed";
        public IEnumerable<string> Fonts { get; set; } = Array.Empty<string>();
    }
}
