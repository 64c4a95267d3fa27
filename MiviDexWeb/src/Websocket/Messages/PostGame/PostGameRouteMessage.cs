/*
 * Tells websocket clients to move the post-game view to a URL, with data for the page component
 * and the mocking flag; all values are fixed at construction.
 */
using MiviDex.Common.Http.WS;
using Microsoft.AspNetCore.Mvc;

namespace MiviDex.Web.Websocket.Messages.PostGame
{
    public class PostGameRouteMessage : IWebsocketMessage
    {
        public PostGameRouteMessage(string url, object componentData, bool isMocking)
        {
            Url = url;
            Data = componentData;
            MockingState = isMocking;
        }
        public string Type => "postgame-route-change";
        
        public string Url { get; }
        
        /// <summary>
        /// Typed as object, so System.Text.Json writes the properties of the runtime type.
        /// </summary>
        public object Data { get; }
        
        public bool MockingState { get; }
    }
}
