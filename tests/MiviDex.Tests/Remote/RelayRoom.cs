using System.Collections.Concurrent;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Tests.Remote;

/// <summary>
/// The remote broadcast server's side of a session, as the desktop calls it: rooms with a
/// password, the brush and caster channels (published state, commands to the host) and kicks.
/// </summary>
public sealed class RelayRoom : IRoomRpc, IBrushRpc, ICasterRpc
{
    /// <summary>
    /// Maps room name to password. Only rooms created through CreateRoom can be joined.
    /// </summary>
    private readonly ConcurrentDictionary<string, string> _passwords = new();

    public ConcurrentDictionary<string, BrushStateDto> BrushStates { get; } = new();
    public ConcurrentDictionary<string, CasterPanelStateDto> PanelStates { get; } = new();
    public ConcurrentQueue<string> Kicked { get; } = new();
    public ConcurrentQueue<string> RevokedKeys { get; } = new();

    public void CreateRoom(string roomName, string password) => _passwords[roomName] = password;

    public Task<RoomDto> Join(string roomName, string password, string clientName, bool isHost, string? clientType = null, string? accessKey = null, string? sessionId = null)
    {
        // An unknown room and a wrong password are refused the same way, with Unauthorized.
        if (!_passwords.TryGetValue(roomName, out var expected) || expected != password)
            throw RpcException.Unauthorized("Wrong room or password");
        // Without a session id, the member id is "host". The host flag also makes the member the
        // active host, and the returned room lists only the joining member.
        var member = new RoomMemberDto { MemberId = sessionId ?? "host", ClientName = clientName, IsHost = isHost, IsActiveHost = isHost };
        return Task.FromResult(new RoomDto { RoomName = roomName, HasPassword = true, Members = [member], OwnMemberId = member.MemberId });
    }

    public Task ClaimHost(string roomName) => Task.CompletedTask;
    /// <summary>
    /// Kicks are recorded as "room/member" in call order.
    /// </summary>
    public Task Kick(string roomName, string memberId) { Kicked.Enqueue($"{roomName}/{memberId}"); return Task.CompletedTask; }
    public RpcSubscription<RoomEventDto> SubscribeEvents(string roomName) => RpcSubscription<RoomEventDto>.Create(() => Quiet<RoomEventDto>());

    /// <summary>
    /// Published state is keyed by room name, so a later publish replaces the earlier one. Clearing
    /// a room with no state does nothing.
    /// </summary>
    public Task PublishBrushState(BrushStateDto state) { BrushStates[state.RoomName] = state; return Task.CompletedTask; }
    public Task ClearBrushState(string roomName) { BrushStates.TryRemove(roomName, out _); return Task.CompletedTask; }
    public RpcSubscription<BrushCommandDto> SubscribeBrushCommands(string roomName) => RpcSubscription<BrushCommandDto>.Create(() => Quiet<BrushCommandDto>());

    public Task PublishPanelState(CasterPanelStateDto state) { PanelStates[state.RoomName] = state; return Task.CompletedTask; }
    public Task ClearPanelState(string roomName) { PanelStates.TryRemove(roomName, out _); return Task.CompletedTask; }
    /// <summary>
    /// Revoked keys are queued in call order, duplicates included; the room name is not recorded.
    /// </summary>
    public Task RevokeAccessKey(string roomName, string accessKey) { RevokedKeys.Enqueue(accessKey); return Task.CompletedTask; }
    public RpcSubscription<CasterCommandDto> SubscribeCommands(string roomName) => RpcSubscription<CasterCommandDto>.Create(() => Quiet<CasterCommandDto>());

    /// <summary>A subscription that stays open and sends nothing (no remote member sends commands here).</summary>
    private static async IAsyncEnumerable<T> Quiet<T>([System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken ct = default)
    {
        // This waits until cancellation. ContinueWith absorbs the cancellation, so the stream ends
        // without items or an exception.
        await Task.Delay(Timeout.Infinite, ct).ContinueWith(_ => { });
        yield break;
    }

    /// <summary>
    /// Calls that only change session details complete without effect. The others throw
    /// NotSupportedException, so an unexpected call surfaces as a failure.
    /// </summary>
    public Task<RoomDto> Create(string roomType, string roomName, string password) => throw new NotSupportedException();
    public Task SetName(string roomName, string clientName) => Task.CompletedTask;
    public Task SetState(string roomName, string state) => Task.CompletedTask;
    public Task SetCameraBroadcast(string roomName, bool enabled) => Task.CompletedTask;
    public Task Leave(string roomName) => Task.CompletedTask;
    public Task<RoomListDto> List(string roomType) => throw new NotSupportedException();
    public Task<RoomDto> GetInfo(string roomName) => throw new NotSupportedException();
    public Task Archive(string roomName) => throw new NotSupportedException();
    public Task Delete(string roomName) => throw new NotSupportedException();
    public Task ReleaseHost(string roomName) => Task.CompletedTask;
    public Task SetActiveHost(string roomName, string memberId) => Task.CompletedTask;
    public Task SendBrushCommand(BrushCommandDto cmd) => throw new NotSupportedException();
    public Task<BrushStateDto> GetBrushState(string roomName) => throw new NotSupportedException();
    public RpcSubscription<BrushStateDto> SubscribeBrushState(string roomName) => throw new NotSupportedException();
    public Task SendCommand(CasterCommandDto cmd) => throw new NotSupportedException();
    public Task<CasterPanelStateDto> GetPanelState(string roomName) => throw new NotSupportedException();
    public RpcSubscription<CasterPanelStateDto> SubscribePanelState(string roomName) => throw new NotSupportedException();
}
