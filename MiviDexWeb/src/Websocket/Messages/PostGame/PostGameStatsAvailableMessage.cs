/*
 * Announces to websocket clients that post-game stats exist for a game id, which is fixed at
 * construction, under a constant type tag.
 */
using MiviDex.Common.Http.WS;

namespace MiviDex.Web.Websocket.Messages.PostGame
{
    public class PostGameStatsAvailableMessage : IWebsocketMessage
    {
        public PostGameStatsAvailableMessage(uint gameId)
        {
            GameId = gameId;
        }
        
        public string Type => "postgame-stats-available";
        
        public uint GameId { get; }
    }
}
