/*
 * Mirrors game and camera state per room, each through a send method and a matching subscription,
 * and looks up the room's active host; the camera members use RpcLane.InPlace.
 */
namespace MiviDex.Rpc.Contracts;

[FlatBuffersRpc("game")]
public interface IGameRpc
{
    Task SendMirrorState(GameMirrorStateDto state);
    
    [RpcSubscribe]
    RpcSubscription<GameMirrorStateDto> SubscribeMirrorState(string roomName);
    
    [RpcLane(RpcLane.InPlace)]
    Task SendCameraState(CameraSyncStateDto state);
    
    [RpcLane(RpcLane.InPlace)]
    [RpcSubscribe]
    RpcSubscription<CameraSyncStateDto> SubscribeCameraState(string roomName);

    Task<RoomMemberDto> GetActiveHost(string roomName);
}
