/*
 * Sends one DamageEventHistoryEntry to clients as a "damage-event-history-update" message; each
 * message carries a single entry, not a list.
 */
using MiviDex.Common.Http.WS;
using MiviDex.GameLib.Ingame.State.Data;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class DamageEventHistoryUpdateMessage : IWebsocketMessage
    {
        public DamageEventHistoryUpdateMessage(DamageEventHistoryEntry entry)
        {
            Entry = entry;
        }

        public string Type => "damage-event-history-update";

        public DamageEventHistoryEntry Entry { get; init; }
    }
}
