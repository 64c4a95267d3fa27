using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>
/// League-owned normal-user advisories. The desktop acts as the forwarding tunnel:
/// the ISNM owns terminal state, playback, expiry and dismissal records; the desktop
/// turns each received set into ordinary PUSHes on the match channel. Deliberately
/// match-scoped - the desktop channel (new-desktop-client) carries no identity on its
/// APPLY path, so it cannot address a different user or room.
/// </summary>
[FlatBuffersRpc("advisory")]
public interface IAdvisoryRpc
{
    /// <summary>
    /// Current desktop view of the request's identity: the user key and applicable
    /// advisories seen from the last REGISTER reply (mirrored on every subsequent
    /// read-advisories PUSH). This is the normal-user enrollment mechanism the older
    /// operator/client-kind split envisaged but never shipped; it never prompts and
    /// never falls back to a guest identity. Null only before the online desktop has
    /// completed its first advisory read.
    /// </summary>
    [RpcAllowAnonymous]
    [RpcSubscribe]
    RpcSubscription<AdvisorySetDto> SubscribeAdvisories();

    /// <summary>
    /// Report that the user finished an advisory. <paramref name="revision"/> is the
    /// terminal revision the user saw, for stale-delivery protection. Idempotent per
    /// (user, advisory, revision) on the ISNM side.
    /// </summary>
    [RpcAllowAnonymous]
    Task DismissAdvisory(string id, int revision);
}
