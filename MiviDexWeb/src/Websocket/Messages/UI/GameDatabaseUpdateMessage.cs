/*
 * Sends a changed game with its teams, plus the kind of change, as a "game-database-update"
 * message.
 */
using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Http.WS;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class GameDatabaseUpdateMessage : IWebsocketMessage
    {
        public GameDatabaseUpdateMessage(GameWithTeams game, DatabaseUpdateType type)
        {
            Game = game;
            UpdateType = type;
        }

        public string Type => "game-database-update";
        public GameWithTeams Game { get; set; }
        
        /// <summary>
        /// Written as the enum's number, even if the serializer is set to write enums as names.
        /// </summary>
        [JsonConverter(typeof(JsonNumberEnumConverter<DatabaseUpdateType>))]
        public DatabaseUpdateType UpdateType { get; set; }
    }
}
