/*
 * Sends a changed match, with its games and teams, plus the kind of change, as a
 * "match-database-update" message.
 */
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Http.WS;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class MatchDatabaseUpdateMessage : IWebsocketMessage
    {
        public MatchDatabaseUpdateMessage(MatchWithGamesAndTeams match, DatabaseUpdateType type)
        {
            Match = match;
            UpdateType = type;
        }

        public string Type => "match-database-update";
        public MatchWithGamesAndTeams Match { get; set; }
        
        /// <summary>
        /// Written as the enum's number, as in the game update message.
        /// </summary>
        [JsonConverter(typeof(JsonNumberEnumConverter<DatabaseUpdateType>))]
        public DatabaseUpdateType UpdateType { get; set; }
    }
}
