/*
 * Summarizes in-game pipeline throughput under type "ingame-telemetry". Status defaults to "idle"
 * and the counters to zero until they are set through initializers.
 */
using MiviDex.Common.Http.WS;

namespace MiviDex.Web.Websocket.Messages.UI
{
    public class IngamePipelineHealthMessage : IWebsocketMessage
    {
        public string Type => "ingame-telemetry";

        public string Status { get; init; } = "idle";

        public double UpdatesPerSecond { get; init; }

        public double UpdateMs { get; init; }

        public double WorstUpdateMs { get; init; }

        public int Connected { get; init; }

        public long Dropped { get; init; }
    }
}
