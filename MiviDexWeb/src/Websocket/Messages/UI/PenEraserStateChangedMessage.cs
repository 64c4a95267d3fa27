/*
 * Copies the pen eraser's hovering and contact flags out of the event args into a
 * "pen-eraser-state-update" message.
 */
using MiviDex.Common.Http.WS;
using Farsight;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class PenEraserStateChangedMessage : IWebsocketMessage
    {
        /// <summary>
        /// These are the only two flags taken from the event args.
        /// </summary>
        public PenEraserStateChangedMessage(PenEraserStateChangedEventArgs state)
        {
            this.Hovering = state.Hovering;
            this.InContact = state.InContact;
        }

        public string Type => "pen-eraser-state-update";
        public bool Hovering { get; set; }
        public bool InContact { get; set; }
    }
}
