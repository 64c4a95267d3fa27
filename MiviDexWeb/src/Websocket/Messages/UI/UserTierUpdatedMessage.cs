/*
 * Sends the tier, startup flag and feature strings under the same Type string as
 * UserFeaturesUpdatedMessage, so only the Tier field sets the two apart.
 */
using System.Linq;
using MiviDex.Common.Http.WS;
using NordeTecIPC.LeagueBroadcast.Commands;
using Farsight.Auth;

namespace MiviDex.Web.Websocket.Messages.UI
{
    /// <summary>
    /// Deprecated: Use <see cref="UserFeaturesUpdatedMessage"/> instead.
    /// Kept temporarily for backward compatibility.
    /// </summary>
    public class UserTierUpdatedMessage : IWebsocketMessage
    {
        public UserTierUpdatedMessage(Tier tier, bool isStartup, FeatureSet? features = null)
        {
            this.Tier = tier;
            this.IsStartup = isStartup;
            // A null features argument is replaced by FeatureSet.Empty before each feature is
            // converted to its ToString() text.
            this.Features = (features ?? FeatureSet.Empty).Select(f => f.ToString()).ToArray();
        }

        public string Type => "user-features-updated";
        public Tier Tier { get; set; }
        public bool IsStartup { get; set; }
        public string[] Features { get; set; }
    }
}
