/*
 * Carries one read-only flag telling websocket clients whether post-game data is being mocked,
 * under type "postgame-mocking-update".
 */
using MiviDex.Common.Http.WS;

namespace MiviDex.Web.Websocket.Messages.PostGame
{
    public class PostGameMockingUpdateMessage : IWebsocketMessage
    {
        public PostGameMockingUpdateMessage(bool isMocking)
        {
            this.MockingState = isMocking;
        }

        public string Type => "postgame-mocking-update";
        public bool MockingState { get; }
    }
}
