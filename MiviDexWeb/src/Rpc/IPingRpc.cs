using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>Trivial round-trip used by JS as a liveness probe and by C#
/// tests to assert end-to-end wiring.</summary>
[FlatBuffersRpc("ping")]
public interface IPingRpc
{
    /// <summary>
    /// Returns the message so the caller can compare the round trip.
    /// </summary>
    Task<string> Echo(string message);
}
