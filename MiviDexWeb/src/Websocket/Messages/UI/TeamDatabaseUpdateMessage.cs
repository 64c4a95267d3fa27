/*
 * Sends a changed team with its members, plus the kind of change, as a "team-database-update"
 * message.
 */
using MiviDex.Common.Database.Model.Team;
using MiviDex.Common.Http.WS;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class TeamDatabaseUpdateMessage : IWebsocketMessage
    {
        public TeamDatabaseUpdateMessage(TeamWithMembers team, DatabaseUpdateType type)
        {
            Team = team;
            UpdateType = type;
        }

        public string Type => "team-database-update";
        public TeamWithMembers Team { get; set; }
        /// <summary>
        /// Carries no number converter attribute, unlike the game and match update messages.
        /// </summary>
        public DatabaseUpdateType UpdateType { get; set; }
    }
}
