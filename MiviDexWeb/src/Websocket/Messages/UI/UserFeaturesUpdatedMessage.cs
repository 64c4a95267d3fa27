/*
 * Sends the user's feature set as strings, plus whether this is the startup notification, under
 * type "user-features-updated".
 */
using MiviDex.Common.Http.WS;
using NordeTecIPC.LeagueBroadcast.Commands;
using System.Linq;
using Farsight.Auth;

namespace MiviDex.Web.Websocket.Messages.UI
{
    /// <summary>
    /// Notifies overlays about the user's feature set.
    /// </summary>
    public class UserFeaturesUpdatedMessage : IWebsocketMessage
    {
        public UserFeaturesUpdatedMessage(bool isStartup, FeatureSet features)
        {
            this.IsStartup = isStartup;
            // Each feature is turned into its ToString() text, and the results are fixed into an
            // array at construction.
            this.Features = features.Select(f => f.ToString()).ToArray();
        }

        public string Type => "user-features-updated";
        public bool IsStartup { get; set; }

        public string[] Features { get; set; }
    }
}
