/*
 * Carries health snapshots of overlays as "overlay-health". Because this is a record, equality
 * compares the list reference, not its contents.
 */
using System.Collections.Generic;
using MiviDex.Common.Http.WS;
using MiviDex.Web.Services.OverlayHealth;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public record OverlayHealthMessage : IWebsocketMessage
    {
        public string Type => "overlay-health";

        public List<OverlayHealthSnapshot> Overlays { get; init; } = new();
    }
}
