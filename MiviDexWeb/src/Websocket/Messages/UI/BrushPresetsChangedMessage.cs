/*
 * Sends the current list of brush presets as a "brush-presets-update" message, storing the given
 * list in Presets.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Http.WS;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class BrushPresetsChangedMessage : IWebsocketMessage
    {
        public BrushPresetsChangedMessage(List<BrushPreset> presets)
        {
            Presets = presets;
        }

        public string Type => "brush-presets-update";

        public List<BrushPreset> Presets { get; set; }

    }
}
