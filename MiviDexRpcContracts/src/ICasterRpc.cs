/*
 * Caster panel control per room: anonymous callers may send commands, read panel state or
 * subscribe to it, while publishing, clearing, key revocation and command subscription lack
 * RpcAllowAnonymous.
 */
namespace MiviDex.Rpc.Contracts;

[FlatBuffersRpc("caster")]
public interface ICasterRpc
{
    [RpcAllowAnonymous]
    Task SendCommand(CasterCommandDto cmd);
    
    Task PublishPanelState(CasterPanelStateDto state);
    
    [RpcAllowAnonymous]
    Task<CasterPanelStateDto> GetPanelState(string roomName);
    
    Task ClearPanelState(string roomName);
    
    Task RevokeAccessKey(string roomName, string accessKey);
    
    [RpcSubscribe]
    RpcSubscription<CasterCommandDto> SubscribeCommands(string roomName);
    
    [RpcSubscribe]
    [RpcAllowAnonymous]
    RpcSubscription<CasterPanelStateDto> SubscribePanelState(string roomName);
}
