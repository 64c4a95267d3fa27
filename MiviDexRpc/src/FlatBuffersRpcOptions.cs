/*
 * Settings for the WebSocket RPC endpoint; browser origins are matched ignoring case, the path
 * defaults to /ws/rpc and SendBufferSize to 256.
 */
using System.Collections.Generic;

namespace MiviDex.Rpc
{
    public class FlatBuffersRpcOptions
    {
        public string WebSocketPath { get; set; } = "/ws/rpc";
        public ISet<string> AllowedBrowserOrigins { get; } = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        public string? PairingTokenStorePath { get; set; }
        public int SendBufferSize { get; set; } = 256;
        public bool TrustSameHostOriginPeers { get; set; }
    }
}
