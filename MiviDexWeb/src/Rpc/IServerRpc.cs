/*
 * Declares the server channel contract: connecting to a server URL, creating, joining and leaving
 * rooms, member names and state, host claims, sync, debug and log calls, mirror receive, camera
 * toggles, and a room-state stream per room.
 */
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc;

[FlatBuffersRpc("server")]
public interface IServerRpc
{
    Task<ServerStatusDto> Status();
    Task<bool> Connect(string serverUrl);
    Task Disconnect();
    /// <summary>
    /// isHost defaults to false, so callers that omit it join without asking to be host.
    /// </summary>
    Task<RoomDto> JoinRoom(string roomName, string password, string clientName, bool isHost = false);
    Task SetClientName(string roomName, string clientName);
    Task SetMemberState(string roomName, string state);
    Task LeaveRoom(string roomName);
    Task<RoomListDto> ListRooms(string roomType);
    Task<RoomDto> CreateRoom(string roomType, string roomName, string password);
    Task<RoomDto> GetRoomInfo(string roomName);
    Task<bool> EnableSync(string roomName);
    Task DisableSync();
    Task UpdateConfig(string serverUrl, bool autoConnect);
    Task UpdateMemberDisplayName(string displayName);
    Task ClaimHost(string roomName);
    Task ReleaseHost(string roomName);

    /// <summary>
    /// This member is a subscription, so it returns a stream of RoomDto updates for the named room
    /// rather than a Task.
    /// </summary>
    [RpcSubscribe]
    RpcSubscription<RoomDto> SubscribeRoomState(string roomName);

    Task<string> GetServerDebug();
    Task SetServerDebugKey(string apiKey);
    Task ClearServerLogs();

    Task<MirrorStatusDto> GetMirrorStatus();

    Task EnableMirrorReceive();
    Task DisableMirrorReceive();

    Task SetBroadcastCamera(bool enabled);

    Task SetCameraFollow(bool enabled);
}
