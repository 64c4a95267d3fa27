/*
 * Payload-free signal of type "database-reloaded"; the Type string is its only content.
 */
using MiviDex.Common.Http.WS;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class DatabaseReloadedMessage : IWebsocketMessage
    {
        public string Type => "database-reloaded";
    }
}
