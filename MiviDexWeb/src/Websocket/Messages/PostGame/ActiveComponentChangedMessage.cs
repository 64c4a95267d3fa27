/*
 * Wraps a post-game active-component change as an "active-component-changed" websocket message,
 * built either from raw values or copied field by field from existing event args.
 */
using MiviDex.Common.Http.WS;
using MiviDex.GameLib.PostGame;

namespace MiviDex.Web.Websocket.Messages.PostGame
{
    public class ActiveComponentChangedMessage : ActiveComponentChangedEventArgs, IWebsocketMessage
    {
        public ActiveComponentChangedMessage(string componentName, uint? matchId, uint? gameId, NordeTecIPC.LeagueBroadcast.Snapshot.Team? team, byte? playerIndex) : base(componentName, matchId, gameId, team, playerIndex)
        {
            this.ComponentName = componentName;
        }

        /// <summary>
        /// This copying constructor takes all six values from args, including ComponentSettings,
        /// which the value constructor above has no parameter for.
        /// </summary>
        public ActiveComponentChangedMessage(ActiveComponentChangedEventArgs args)
        {
            this.ComponentName = args.ComponentName;
            this.MatchId = args.MatchId;
            this.GameId = args.GameId;
            this.Team = args.Team;
            this.PlayerIndex = args.PlayerIndex;
            this.ComponentSettings = args.ComponentSettings;
        }

        public string Type => "active-component-changed";
    }
}
