/*
 * Drawing per room: send an event, read or clear state, and subscribe to events; no member is
 * marked anonymous.
 */
namespace MiviDex.Rpc.Contracts;

[FlatBuffersRpc("drawing")]
public interface IDrawingRpc
{
    Task SendEvent(DrawingEventDto evt);
    
    Task<DrawingStateDto> GetState(string roomName);
    
    Task ClearDrawingState(string roomName);
    
    [RpcSubscribe]
    RpcSubscription<DrawingEventDto> SubscribeDrawingEvents(string roomName);
}
