/*
 * Carries a champion select state snapshot to websocket clients, serialized with a fixed "type"
 * tag and the snapshot under "state"; State stays settable after construction.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Http.WS;
using MiviDex.GameLib.Pregame.State;

namespace MiviDex.Web.Websocket.Messages.ChampionSelect;

public class ChampSelectStateMessage : IWebsocketMessage
{
    public ChampSelectStateMessage(ChampSelectStateData state)
    {
        State = state;
    }

    [JsonPropertyName("type")]
    public string Type => "champion-select-state-update";

    [JsonPropertyName("state")]
    public ChampSelectStateData State { get; set; }
}
