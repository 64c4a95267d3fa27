/*
 * Republishes disabled-overlay event args as a "disabled-overlays-update" websocket message
 * carrying overlay ids and names.
 */
using MiviDex.Common.Http.WS;
using MiviDex.GameLib.Ingame.State.Serialization;
using System.Collections.Generic;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class DisabledOverlayUpdatedMessage : IngameSerializationManager.UpdatedDisabledOverlaysEventArgs, IWebsocketMessage
    {
        public DisabledOverlayUpdatedMessage(List<int> disabledOverlays) : base(disabledOverlays)
        {
            this.DisabledOverlayIds = disabledOverlays;
        }

        /// <summary>
        /// Copies both ids and names, whereas the list constructor above sets only the ids and
        /// leaves names to the base constructor.
        /// </summary>
        public DisabledOverlayUpdatedMessage(IngameSerializationManager.UpdatedDisabledOverlaysEventArgs args)
        {
            this.DisabledOverlayIds = args.DisabledOverlayIds;
            this.DisabledOverlayNames = args.DisabledOverlayNames;
        }

        public string Type => "disabled-overlays-update";
    }
}
