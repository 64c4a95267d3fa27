/*
 * Routes brush_remote RPC calls by method name to an IBrushRemoteRpc implementation and reports
 * per-method metadata. Two argument classes, each with one value in field slot 0, serialize and
 * deserialize the kick and auto-start calls; the other three methods take no arguments and map to
 * null in ParameterTypes. InvokeAsync checks that args has the listed type before calling the
 * implementation. The metadata switches hold only a default arm, so no method here is a
 * subscription or has a channel, and every name requires auth.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiviDex.Web.Rpc.Generated;

/// <summary>Args type for brush_remote.kick_brush_member</summary>
public sealed class KickBrushMember_Args : MiviDex.Rpc.IRpcSerializable<KickBrushMember_Args>
{
    public string MemberId { get; set; } = default!;

    public static MiviDex.Rpc.IRpcSerializer<KickBrushMember_Args> Serializer { get; } = new KickBrushMember_Args__Serializer();

    private sealed class KickBrushMember_Args__Serializer : MiviDex.Rpc.IRpcSerializer<KickBrushMember_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(KickBrushMember_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            // One field slot is written, so Finish gets 1.
            return writer.Finish(1);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, KickBrushMember_Args value)
        {
            // MemberId occupies slot 0 on both the write and the read side.
            writer.WriteString(0, value.MemberId);
        }

        public KickBrushMember_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var value = new KickBrushMember_Args();
            value.MemberId = reader.ReadString(0);
            return value;
        }
    }
}

/// <summary>Args type for brush_remote.set_brush_remote_auto_start</summary>
public sealed class SetBrushRemoteAutoStart_Args : MiviDex.Rpc.IRpcSerializable<SetBrushRemoteAutoStart_Args>
{
    public bool Enabled { get; set; } = default!;

    public static MiviDex.Rpc.IRpcSerializer<SetBrushRemoteAutoStart_Args> Serializer { get; } = new SetBrushRemoteAutoStart_Args__Serializer();

    private sealed class SetBrushRemoteAutoStart_Args__Serializer : MiviDex.Rpc.IRpcSerializer<SetBrushRemoteAutoStart_Args>
    {
        public MiviDex.Rpc.RpcBuffer Serialize(SetBrushRemoteAutoStart_Args value)
        {
            var writer = new MiviDex.Rpc.FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(MiviDex.Rpc.FlatBufferWriter writer, SetBrushRemoteAutoStart_Args value)
        {
            // Enabled is stored as a bool in slot 0; Deserialize must keep using ReadBool on that
            // slot to read it back.
            writer.WriteBool(0, value.Enabled);
        }

        public SetBrushRemoteAutoStart_Args Deserialize(MiviDex.Rpc.FlatBufferReader reader)
        {
            var value = new SetBrushRemoteAutoStart_Args();
            value.Enabled = reader.ReadBool(0);
            return value;
        }
    }
}

public sealed class BrushRemoteRpcDispatcher : MiviDex.Rpc.IRpcDispatcher
{
    /// <summary>
    /// One shared, stateless instance used for every call.
    /// </summary>
    public static BrushRemoteRpcDispatcher Instance { get; } = new();
    public IReadOnlyDictionary<string, Type> ParameterTypes => _parameterTypes;

    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        var impl = (IBrushRemoteRpc)implementation;
        switch (method)
        {
            case "brush_remote.brush_status":
                // Status and start return the implementation's awaited result; stop returns null
                // after it completes.
                return await impl.BrushStatus();
            case "brush_remote.start_brush_remote":
                return await impl.StartBrushRemote();
            case "brush_remote.stop_brush_remote":
                await impl.StopBrushRemote();
                return null;
            case "brush_remote.kick_brush_member":
                // A null or wrongly typed args object is rejected here before the implementation
                // is touched.
                if (args is not KickBrushMember_Args kickBrushMemberArgs)
                    throw MiviDex.Rpc.RpcException.BadRequest("Method 'brush_remote.kick_brush_member' requires arguments of type 'KickBrushMember_Args'");
                await impl.KickBrushMember(kickBrushMemberArgs.MemberId);
                return null;
            case "brush_remote.set_brush_remote_auto_start":
                if (args is not SetBrushRemoteAutoStart_Args setBrushRemoteAutoStartArgs)
                    throw MiviDex.Rpc.RpcException.BadRequest("Method 'brush_remote.set_brush_remote_auto_start' requires arguments of type 'SetBrushRemoteAutoStart_Args'");
                // Unlike kick, this call returns the implementation's awaited result rather than
                // null.
                return await impl.SetBrushRemoteAutoStart(setBrushRemoteAutoStartArgs.Enabled);
            default:
                // A name missing from the switch throws InvalidOperationException, not a
                // bad-request error.
                throw new InvalidOperationException($"Unknown method: {method}");
        }
    }

    // Lookup tables for method metadata (source-generated, zero reflection at runtime)

    private static readonly Dictionary<string, Type?> _parameterTypes = new()
    {
        ["brush_remote.brush_status"] = null,
        ["brush_remote.start_brush_remote"] = null,
        ["brush_remote.stop_brush_remote"] = null,
        ["brush_remote.kick_brush_member"] = typeof(KickBrushMember_Args),
        ["brush_remote.set_brush_remote_auto_start"] = typeof(SetBrushRemoteAutoStart_Args)
    };

    /// <summary>
    /// With only the discard arm, every name, listed or unknown, returns false.
    /// </summary>
    public bool IsSubscription(string method)
    {
        return method switch
        {
            _ => false
        };
    }

    /// <summary>
    /// No method has an event channel, so every name returns null.
    /// </summary>
    public string? GetChannel(string method)
    {
        return method switch
        {
            _ => null
        };
    }

    /// <summary>
    /// Every name, including unknown ones, requires auth.
    /// </summary>
    public bool RequiresAuth(string method)
    {
        return method switch
        {
            _ => true
        };
    }
}
