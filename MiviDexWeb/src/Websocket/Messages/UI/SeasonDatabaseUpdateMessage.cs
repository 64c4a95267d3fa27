/*
 * Sends a changed season and the kind of change as a "season-database-update" message.
 */
using MiviDex.Common.Database.Model.Season;
using MiviDex.Common.Http.WS;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class SeasonDatabaseUpdateMessage : IWebsocketMessage
    {
        public SeasonDatabaseUpdateMessage(SeasonData season, DatabaseUpdateType type)
        {
            Season = season;
            UpdateType = type;
        }

        public string Type => "season-database-update";
        public SeasonData Season { get; set; }
        /// <summary>
        /// Has no number converter attribute, so it follows the serializer's default enum handling.
        /// </summary>
        public DatabaseUpdateType UpdateType { get; set; }
    }
}
