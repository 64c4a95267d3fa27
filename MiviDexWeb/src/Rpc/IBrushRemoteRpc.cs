/*
 * RPC contract under "brush_remote" to query, start and stop the brush remote session, kick
 * members and toggle auto-start.
 */
using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

[FlatBuffersRpc("brush_remote")]
public interface IBrushRemoteRpc
{
    Task<BrushSessionStatusDto> BrushStatus();
    Task<BrushSessionStatusDto> StartBrushRemote();
    Task StopBrushRemote();
    Task KickBrushMember(string memberId);
    Task<BrushSessionStatusDto> SetBrushRemoteAutoStart(bool enabled);
}
