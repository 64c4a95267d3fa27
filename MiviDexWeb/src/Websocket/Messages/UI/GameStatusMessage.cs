/*
 * Tells clients the current in-game GameState under type "gameStatus", optionally with a
 * testing-environment flag.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Http.WS;
using MiviDex.GameLib.Ingame;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class GameStatusMessage : IWebsocketMessage
    {
        public GameStatusMessage(GameState state, bool? isTestingEnvironment = null)
        {
            GameState = state;
            IsTestingEnvironment = isTestingEnvironment;
        }

        public string Type => "gameStatus";
        /// <summary>
        /// Written as a number. IsTestingEnvironment below stays null unless the caller passes a
        /// value.
        /// </summary>
        [JsonConverter(typeof(JsonNumberEnumConverter<GameState>))]
        public GameState GameState { get; init; }

        public bool? IsTestingEnvironment { get; init; }
    }
}
