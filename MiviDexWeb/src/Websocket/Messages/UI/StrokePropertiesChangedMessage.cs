/*
 * Forwards a PartialStrokeProperties object to clients, as given by the caller, in a
 * "stroke-properties-update" message.
 */
using MiviDex.Common.Http.WS;
using Farsight;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class StrokePropertiesChangedMessage : IWebsocketMessage
    {
        public StrokePropertiesChangedMessage(PartialStrokeProperties properties)
        {
            this.Properties = properties;
        }

        public string Type => "stroke-properties-update";
        public PartialStrokeProperties Properties { get; set; }
    }
}
