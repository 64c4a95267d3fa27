/*
 * Tells websocket clients to switch the frontend route; the URI is fixed at construction and
 * exposed read-only beside the constant type tag.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Http.WS;

namespace MiviDex.Web.Websocket.Messages.ChampionSelect;

public class FrontendRouteUpdateMessage: IWebsocketMessage
{
    private readonly string _uri;

    public FrontendRouteUpdateMessage(string uri)
    {
        _uri = uri;
    }

    [JsonPropertyName("type")]
    public string Type => "frontend-route-update";

    public string Uri => _uri;
}
