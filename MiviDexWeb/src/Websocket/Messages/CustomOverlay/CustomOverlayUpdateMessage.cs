/*
 * Lists custom overlay descriptors for websocket clients; the list starts empty, so an unfilled
 * message carries no overlays rather than null.
 */
using System.Collections.Generic;
using MiviDex.Common.CustomOverlay;
using MiviDex.Common.Http.WS;

namespace MiviDex.Web.Websocket.Messages.CustomOverlay;

public class CustomOverlayUpdateMessage : IWebsocketMessage
{
    public string Type => "custom-overlay-update";

    public List<CustomOverlayDescriptor> Overlays { get; set; } = new();
}
