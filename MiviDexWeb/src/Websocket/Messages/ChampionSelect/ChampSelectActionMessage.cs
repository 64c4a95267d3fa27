/*
 * Wraps a pick or ban action event as a websocket message that serializes as a "type" tag plus the
 * event data under "action".
 */
using System.Text.Json.Serialization;
using MiviDex.Common.AppState;
using MiviDex.Common.Http.WS;

namespace MiviDex.Web.Websocket.Messages.ChampionSelect;

public class ChampSelectActionMessage: IWebsocketMessage
{

    public ChampSelectActionMessage(PickBanActionEventArgs e)
    {
        Action = e;
    }

    [JsonPropertyName("type")]
    public string Type => "champion-select-action";
    
    [JsonPropertyName("action")]
    public PickBanActionEventArgs Action { get; init; }
}
