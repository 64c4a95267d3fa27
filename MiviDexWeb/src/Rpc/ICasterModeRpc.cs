/*
 * RPC contract under "caster_mode" to read and write the caster-mode config, list active overlays,
 * run caster commands and stream local panel state.
 */
using System.Threading.Tasks;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc;

[FlatBuffersRpc("caster_mode")]
public interface ICasterModeRpc
{
    Task<CasterModeConfigJsonDto> GetConfig();
    Task SetConfig(CasterModeConfigJsonDto update);
    Task<CasterActiveOverlaysDto> GetActiveOverlays();
    Task<CasterCommandResultDto> Execute(CasterCommandDto cmd);
    [RpcSubscribe]
    RpcSubscription<CasterPanelStateDto> SubscribeLocalPanelState();
}
