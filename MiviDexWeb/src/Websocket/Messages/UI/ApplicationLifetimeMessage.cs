/*
 * Carries one free-text lifetime message under type "application-lifetime"; Message can only be
 * set in the constructor or an object initializer.
 */
using MiviDex.Common.Http.WS;

namespace MiviDex.Web.Websocket.Messages.UI {

    public class ApplicationLifetimeMessage : IWebsocketMessage {

        public ApplicationLifetimeMessage(string message)
        {
            Message = message;
        }

        public string Type {
            get { return "application-lifetime"; }
        }

        public string Message { get; init; }

    }

}
