/*
 * Pushes the full AppConfig to websocket clients as an "app-settings-updated" message; Settings
 * can still be reassigned after construction.
 */
using MiviDex.Common.Http.WS;
using MiviDex.Web.Config;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class AppSettingsUpdatedMessage : IWebsocketMessage
    {
        public AppSettingsUpdatedMessage(AppConfig settings)
        {
            this.Settings = settings;
        }

        public string Type => "app-settings-updated";

        public AppConfig Settings { get; set; }

    }
}
