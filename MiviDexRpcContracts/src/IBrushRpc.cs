/*
 * Brush sync per room: sending commands, reading state and subscribing to state are anonymous,
 * while publishing, clearing and subscribing to commands lack RpcAllowAnonymous.
 */
namespace MiviDex.Rpc.Contracts;

[FlatBuffersRpc("brush")]
public interface IBrushRpc
{
    [RpcAllowAnonymous]
    Task SendBrushCommand(BrushCommandDto cmd);
    
    Task PublishBrushState(BrushStateDto state);
    
    [RpcAllowAnonymous]
    Task<BrushStateDto> GetBrushState(string roomName);
    
    Task ClearBrushState(string roomName);
    
    [RpcSubscribe]
    RpcSubscription<BrushCommandDto> SubscribeBrushCommands(string roomName);
    
    [RpcSubscribe]
    [RpcAllowAnonymous]
    RpcSubscription<BrushStateDto> SubscribeBrushState(string roomName);
}
