/*
 * Carries the telestrator configuration as "telestrator-config-update": colors, thickness and
 * vanish presets, defaults, and hotkey bindings.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Http.WS;
using System.Collections.Generic;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class TelestratorConfigUpdateMessage : IWebsocketMessage
    {
        public string Type => "telestrator-config-update";
        public List<string> Colors { get; set; } = new();

        public List<string> ThicknessPresets { get; set; } = new();

        public List<string> VanishPresets { get; set; } = new();

        /// <summary>
        /// Defaults are empty lists, a zero vanish time, the "wallClock" time mode, and automatic
        /// drawing activation turned off.
        /// </summary>
        public float DefaultVanishTime { get; set; }

        public string DefaultTimeMode { get; set; } = "wallClock";

        public List<TelestratorHotkeyBinding> Hotkeys { get; set; } = new();

        public List<TelestratorPresetHotkeyBinding> PresetHotkeys { get; set; } = new();

        public bool AutoActivateDrawingOnToolSelection { get; set; }
    }
}
