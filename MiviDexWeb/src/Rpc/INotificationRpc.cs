/*
 * RPC contract under "notify": stream notifications and accept or decline one by its Guid.
 */
using System;
using System.Threading.Tasks;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

[FlatBuffersRpc("notify")]
public interface INotificationRpc
{
    [RpcSubscribe]
    RpcSubscription<NotificationDto> Subscribe();

    Task Respond(Guid id, bool accepted);
}
