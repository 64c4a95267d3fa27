/*
 * Room lifecycle, membership, host control and an event stream. RoomRpcDispatcher reaches each
 * method under a snake-case name, so SetCameraBroadcast becomes "room.set_camera_broadcast".
 */
namespace MiviDex.Rpc.Contracts;

[FlatBuffersRpc("room")]
public interface IRoomRpc
{
    Task<RoomDto> Create(string roomType, string roomName, string password);
    
    /// <summary>
    /// The last three parameters default to null, but RoomRpcDispatcher always passes all seven
    /// values from Join_Args.
    /// </summary>
    [RpcAllowAnonymous]
    Task<RoomDto> Join(string roomName, string password, string clientName, bool isHost, string? clientType = null, string? accessKey = null, string? sessionId = null);
    
    [RpcAllowAnonymous]
    Task SetName(string roomName, string clientName);
    
    Task SetState(string roomName, string state);
    
    Task SetCameraBroadcast(string roomName, bool enabled);
    
    [RpcAllowAnonymous]
    Task Leave(string roomName);
    
    Task<RoomListDto> List(string roomType);
    
    Task<RoomDto> GetInfo(string roomName);
    
    Task Archive(string roomName);
    
    Task Delete(string roomName);
    
    Task ClaimHost(string roomName);
    
    Task ReleaseHost(string roomName);
    
    Task SetActiveHost(string roomName, string memberId);
    
    Task Kick(string roomName, string memberId);

    [RpcAllowAnonymous]
    [RpcSubscribe]
    RpcSubscription<RoomEventDto> SubscribeEvents(string roomName);
}
