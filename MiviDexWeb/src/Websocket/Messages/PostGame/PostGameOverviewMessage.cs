/*
 * Wraps a PostGameOverview as a "postgame-overview-update" websocket message; the overview is set
 * once in the constructor and exposed read-only.
 */
using MiviDex.Common.Http.WS;
using MiviDex.GameLib.PostGame;

namespace MiviDex.Web.Websocket.Messages.PostGame
{
    public class PostGameOverviewMessage : IWebsocketMessage
    {
        public PostGameOverviewMessage(PostGameOverview overview)
        {
            this.Overview = overview;
        }

        public string Type => "postgame-overview-update";
        public PostGameOverview Overview { get; }
    }
}
