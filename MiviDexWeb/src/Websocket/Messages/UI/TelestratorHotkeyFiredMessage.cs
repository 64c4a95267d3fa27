/*
 * Reports a fired telestrator hotkey as "telestrator-hotkey-fired", copying its action and preset
 * id from the event args.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Hotkey;
using MiviDex.Common.Http.WS;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class TelestratorHotkeyFiredMessage : IWebsocketMessage
    {
        public TelestratorHotkeyFiredMessage(TelestratorHotkeyFiredEventArgs args)
        {
            Action = args.Action;
            PresetId = args.PresetId;
        }

        public string Type => "telestrator-hotkey-fired";

        /// <summary>
        /// Both values are nullable and copied as they are, so either may be absent.
        /// </summary>
        public TelestratorHotkeyAction? Action { get; set; }

        public string? PresetId { get; set; }
    }
}
