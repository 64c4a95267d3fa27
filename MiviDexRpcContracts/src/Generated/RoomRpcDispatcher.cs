/*
 * Routes room RPC calls, named by strings such as "room.join", to an IRoomRpc implementation.
 * _parameterTypes tells a caller which argument class to decode for each name. InvokeAsync then
 * checks that the decoded object is that class, passes its properties to the matching interface
 * method and returns the awaited result, or null for calls that produce none. IsSubscription,
 * GetChannel and RequiresAuth answer per-name questions without invoking anything, so a host can
 * consult them before InvokeAsync. A new name needs a dictionary entry, a case in InvokeAsync, and
 * entries in the other switches wherever their defaults do not fit.
 */
using System.Collections.Generic;

namespace MiviDex.Rpc.Contracts.Generated;

public sealed class RoomRpcDispatcher : IRpcDispatcher
{
    /// <summary>
    /// One shared instance; the class keeps only static, read-only state, so this object can serve
    /// every caller.
    /// </summary>
    public static RoomRpcDispatcher Instance { get; } = new();

    /// <summary>
    /// Maps each method name to the argument class InvokeAsync expects for it. For example,
    /// "room.kick" maps to Kick_Args, whose RoomName and MemberId are passed to IRoomRpc.Kick. Keys
    /// use the default string comparison, so case must match exactly.
    /// </summary>
    private static readonly Dictionary<string, System.Type> _parameterTypes = new()
    {
        ["room.create"] = typeof(Create_Args),
        ["room.join"] = typeof(Join_Args),
        ["room.set_name"] = typeof(SetName_Args),
        ["room.set_state"] = typeof(SetState_Args),
        ["room.set_camera_broadcast"] = typeof(SetCameraBroadcast_Args),
        ["room.leave"] = typeof(Leave_Args),
        ["room.list"] = typeof(List_Args),
        ["room.get_info"] = typeof(GetInfo_Args),
        ["room.archive"] = typeof(Archive_Args),
        ["room.delete"] = typeof(Delete_Args),
        ["room.claim_host"] = typeof(ClaimHost_Args),
        ["room.release_host"] = typeof(ReleaseHost_Args),
        ["room.set_active_host"] = typeof(SetActiveHost_Args),
        ["room.kick"] = typeof(Kick_Args),
        ["room.subscribe_events"] = typeof(SubscribeEvents_Args),
    };

    /// <summary>
    /// Returns the static dictionary itself, typed as read-only, rather than a copy.
    /// </summary>
    public IReadOnlyDictionary<string, System.Type> ParameterTypes => _parameterTypes;

    /// <summary>
    /// A non-null implementation that is not an IRoomRpc throws InvalidCastException before the
    /// name is examined. A null or wrongly typed args fails the pattern test and raises a
    /// bad-request RpcException. An unrecognised name raises InvalidOperationException instead.
    /// Exceptions from the service pass through unchanged.
    /// </summary>
    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        var svc = (IRoomRpc)implementation;
        switch (method)
        {
            case "room.create":
                if (args is not Create_Args _a0) throw RpcException.BadRequest("Method 'room.create' requires arguments of type 'Create_Args'");
                return await svc.Create(_a0.RoomType, _a0.RoomName, _a0.Password);
            case "room.join":
                if (args is not Join_Args _a1) throw RpcException.BadRequest("Method 'room.join' requires arguments of type 'Join_Args'");
                // The optional ClientType, AccessKey and SessionId are passed exactly as they
                // appear in the argument object, so a null there reaches Join as null.
                return await svc.Join(_a1.RoomName, _a1.Password, _a1.ClientName, _a1.IsHost, _a1.ClientType, _a1.AccessKey, _a1.SessionId);
            case "room.set_name":
                if (args is not SetName_Args _a2) throw RpcException.BadRequest("Method 'room.set_name' requires arguments of type 'SetName_Args'");
                await svc.SetName(_a2.RoomName, _a2.ClientName);
                return null;
            case "room.set_state":
                if (args is not SetState_Args _a3) throw RpcException.BadRequest("Method 'room.set_state' requires arguments of type 'SetState_Args'");
                await svc.SetState(_a3.RoomName, _a3.State);
                return null;
            case "room.set_camera_broadcast":
                if (args is not SetCameraBroadcast_Args _a4) throw RpcException.BadRequest("Method 'room.set_camera_broadcast' requires arguments of type 'SetCameraBroadcast_Args'");
                await svc.SetCameraBroadcast(_a4.RoomName, _a4.Enabled);
                return null;
            case "room.leave":
                if (args is not Leave_Args _a5) throw RpcException.BadRequest("Method 'room.leave' requires arguments of type 'Leave_Args'");
                await svc.Leave(_a5.RoomName);
                return null;
            case "room.list":
                if (args is not List_Args _a6) throw RpcException.BadRequest("Method 'room.list' requires arguments of type 'List_Args'");
                return await svc.List(_a6.RoomType);
            case "room.get_info":
                if (args is not GetInfo_Args _a7) throw RpcException.BadRequest("Method 'room.get_info' requires arguments of type 'GetInfo_Args'");
                return await svc.GetInfo(_a7.RoomName);
            case "room.archive":
                if (args is not Archive_Args _a8) throw RpcException.BadRequest("Method 'room.archive' requires arguments of type 'Archive_Args'");
                await svc.Archive(_a8.RoomName);
                return null;
            case "room.delete":
                if (args is not Delete_Args _a9) throw RpcException.BadRequest("Method 'room.delete' requires arguments of type 'Delete_Args'");
                await svc.Delete(_a9.RoomName);
                return null;
            case "room.claim_host":
                if (args is not ClaimHost_Args _a10) throw RpcException.BadRequest("Method 'room.claim_host' requires arguments of type 'ClaimHost_Args'");
                await svc.ClaimHost(_a10.RoomName);
                return null;
            case "room.release_host":
                if (args is not ReleaseHost_Args _a11) throw RpcException.BadRequest("Method 'room.release_host' requires arguments of type 'ReleaseHost_Args'");
                await svc.ReleaseHost(_a11.RoomName);
                return null;
            case "room.set_active_host":
                if (args is not SetActiveHost_Args _a12) throw RpcException.BadRequest("Method 'room.set_active_host' requires arguments of type 'SetActiveHost_Args'");
                await svc.SetActiveHost(_a12.RoomName, _a12.MemberId);
                return null;
            case "room.kick":
                if (args is not Kick_Args _a13) throw RpcException.BadRequest("Method 'room.kick' requires arguments of type 'Kick_Args'");
                await svc.Kick(_a13.RoomName, _a13.MemberId);
                return null;
            case "room.subscribe_events":
                if (args is not SubscribeEvents_Args _a14) throw RpcException.BadRequest("Method 'room.subscribe_events' requires arguments of type 'SubscribeEvents_Args'");
                // Not awaited: SubscribeEvents returns an RpcSubscription rather than a Task, and
                // that object itself becomes the result.
                return svc.SubscribeEvents(_a14.RoomName);
            default:
                // Also reached by any name that is in _parameterTypes but has no case here.
                throw new InvalidOperationException($"Unknown method: {method}");
        }
    }

    /// <summary>
    /// True only for "room.subscribe_events", the one case whose result is a subscription object
    /// rather than an awaited value.
    /// </summary>
    public bool IsSubscription(string method)
    {
        return method switch
        {
            "room.subscribe_events" => true,
            _ => false,
        };
    }

    /// <summary>
    /// Gives the channel only for the subscription method; every other name, known or not, yields
    /// null.
    /// </summary>
    public string? GetChannel(string method)
    {
        return method switch
        {
            "room.subscribe_events" => "room.events",
            _ => null,
        };
    }

    /// <summary>
    /// Defaults to true, so every unlisted name, unknown ones included, needs authentication. The
    /// four exempt names are exactly the IRoomRpc methods marked RpcAllowAnonymous.
    /// </summary>
    public bool RequiresAuth(string method)
    {
        return method switch
        {
            "room.join" => false,
            "room.set_name" => false,
            "room.leave" => false,
            "room.subscribe_events" => false,
            _ => true,
        };
    }
}
