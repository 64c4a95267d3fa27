/*
 * Sends the current in-game frontend data to websocket clients, together with the transition
 * events for the update, under a constant type tag.
 */
using System.Text.Json.Serialization;
using MiviDex.Common;
using MiviDex.Common.Http.WS;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Transition;

namespace MiviDex.Web.Websocket.Messages.Ingame
{
    public class IngameStateMessage: IWebsocketMessage
    {
        public IngameStateMessage(IngameFrontendData state, TransitionEvents events)
        {
            State = state;
            Events = events;
        }

        public string Type => "ingame-state-update";

        [TsIgnore]
        public IngameFrontendData State { get; set; }

        /// <summary>
        /// When Events is null, System.Text.Json leaves the key out of the JSON rather than writing
        /// null.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public TransitionEvents Events { get; set; }
    }
}
