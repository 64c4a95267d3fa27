/*
 * Sends a game with its teams after the team sides are swapped, as a "game-team-sides-swapped"
 * message.
 */
using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Http.WS;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class GameTeamSidesSwappedMessage : IWebsocketMessage
    {
        public GameTeamSidesSwappedMessage(GameWithTeams game)
        {
            this.Game = game;
        }

        public string Type => "game-team-sides-swapped";
        public GameWithTeams Game { get; set; }
    }
}
