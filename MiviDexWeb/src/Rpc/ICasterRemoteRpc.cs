/*
 * RPC contract under "caster_remote" that controls the caster remote session. Start and every
 * setter return the resulting CasterSessionStatusDto, so callers can refresh without a separate
 * Status call.
 */
using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

[FlatBuffersRpc("caster_remote")]
public interface ICasterRemoteRpc
{
    Task<CasterSessionStatusDto> Status();
    Task<CasterSessionStatusDto> StartSession();
    Task StopSession();
    Task Kick(string memberId);
    Task<CasterSessionStatusDto> SetCasterVisibility(CasterRemoteVisibilityDto visibility);
    Task<CasterSessionStatusDto> SetCasterProfiles(CasterAccessProfileDto[] profiles);
    Task<CasterSessionStatusDto> SetCasterAutoStart(bool enabled);
}
