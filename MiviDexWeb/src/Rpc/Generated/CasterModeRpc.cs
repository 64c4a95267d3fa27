/*
 * Defines argument records for RPC methods and the dispatchers that route calls for the
 * caster_mode, caster_remote and championDetail method groups; the cinematicEditor records here
 * have no dispatcher in this file. Each argument class has a static serializer that writes its
 * properties into numbered slots of a FlatBufferWriter and reads them back from the same slots of
 * a FlatBufferReader. A dispatcher's ParameterTypes table says which argument class, if any, a
 * method name expects. InvokeAsync then casts the implementation to the group's interface, checks
 * the argument object's type and passes its properties to the matching interface method.
 * IsSubscription, GetChannel and RequiresAuth answer per-method questions, so every method-name
 * string must be spelled the same in the table, the switch and these lookups.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc.Generated;

/// <summary>Arguments for caster_mode.set_config.</summary>
public sealed class SetConfig_Args : IRpcSerializable<SetConfig_Args>
{
    /// <summary>
    /// Passed to SetConfig as it stands, including null. Its contents are written and read as a
    /// nested table in slot 0 by CasterModeConfigJsonDto's own serializer.
    /// </summary>
    public CasterModeConfigJsonDto? Update { get; set; }

    /// <summary>
    /// Created once per class by the static initializer and shared by every caller. The serializer
    /// keeps no fields, so every call works only on the writer or reader it is given.
    /// </summary>
    public static IRpcSerializer<SetConfig_Args> Serializer { get; } = new SetConfig_Args__Serializer();
    private sealed class SetConfig_Args__Serializer : IRpcSerializer<SetConfig_Args>
    {
        /// <summary>
        /// Each call makes a fresh writer, fills it through WriteFields and finishes it. The count
        /// passed to Finish is 1, which matches the single slot that WriteFields fills.
        /// </summary>
        public RpcBuffer Serialize(SetConfig_Args value)
        {
            var __w = new FlatBufferWriter();
            WriteFields(__w, value);
            return __w.Finish(1);
        }

        /// <summary>
        /// Kept apart from Serialize so an enclosing message can write this record into its own
        /// writer. This record embeds CasterModeConfigJsonDto in the same way, by calling that
        /// type's WriteFields inside the WriteTable callback.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, SetConfig_Args value)
        {
            // Slot 0 here must stay the same as the slot that Deserialize reads. If only one side
            // changes, the reader looks in a different slot from the one the writer filled.
            writer.WriteTable(0, value.Update, (w, v) => CasterModeConfigJsonDto.Serializer.WriteFields(w, v));
        }

        public SetConfig_Args Deserialize(FlatBufferReader reader)
        {
            var value = new SetConfig_Args();
            // The nested DTO is rebuilt through its own Deserialize, which is handed the reader
            // for the sub-table in slot 0.
            value.Update = reader.ReadTable(0, r => CasterModeConfigJsonDto.Serializer.Deserialize(r));
            return value;
        }
    }
}

/// <summary>Arguments for caster_mode.execute.</summary>
public sealed class Execute_Args : IRpcSerializable<Execute_Args>
{
    /// <summary>
    /// Handed to Execute exactly as deserialized. This layer does no null check, so an absent
    /// command reaches the implementation as null.
    /// </summary>
    public CasterCommandDto? Cmd { get; set; }

    public static IRpcSerializer<Execute_Args> Serializer { get; } = new Execute_Args__Serializer();
    private sealed class Execute_Args__Serializer : IRpcSerializer<Execute_Args>
    {
        public RpcBuffer Serialize(Execute_Args value)
        {
            var __w = new FlatBufferWriter();
            WriteFields(__w, value);
            // One field, so Finish gets 1. The count must rise if a second slot is added to
            // WriteFields.
            return __w.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, Execute_Args value)
        {
            writer.WriteTable(0, value.Cmd, (w, v) => CasterCommandDto.Serializer.WriteFields(w, v));
        }

        public Execute_Args Deserialize(FlatBufferReader reader)
        {
            var value = new Execute_Args();
            value.Cmd = reader.ReadTable(0, r => CasterCommandDto.Serializer.Deserialize(r));
            return value;
        }
    }
}

/// <summary>
/// Auto-generated RPC dispatcher for caster_mode.
/// </summary>
public sealed class CasterModeRpcDispatcher : IRpcDispatcher
{
    /// <summary>
    /// A single shared dispatcher. It holds no per-call state, since the only other field is the
    /// static method table.
    /// </summary>
    public static CasterModeRpcDispatcher Instance { get; } = new();

    /// <summary>
    /// Maps each method name to the argument class it needs. A null entry marks a method that takes
    /// no arguments, and those are exactly the switch cases that ignore args. Adding a method needs
    /// an entry here as well as a case in InvokeAsync.
    /// </summary>
    private static readonly Dictionary<string, Type?> _parameterTypes = new()
    {
        ["caster_mode.get_config"] = null,
        ["caster_mode.set_config"] = typeof(SetConfig_Args),
        ["caster_mode.get_active_overlays"] = null,
        ["caster_mode.execute"] = typeof(Execute_Args),
        ["caster_mode.subscribe_local_panel_state"] = null,
    };
    public IReadOnlyDictionary<string, Type?> ParameterTypes => _parameterTypes;

    /// <summary>
    /// Runs one call. It casts the implementation, picks the case by exact string match on the
    /// method name, validates args where the method has parameters, and awaits the interface
    /// method. Methods with no return value yield null.
    /// </summary>
    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        // A direct cast, so an implementation that does not implement ICasterModeRpc throws
        // InvalidCastException before any method is matched.
        var impl = (ICasterModeRpc)implementation;
        switch (method)
        {
            case "caster_mode.get_config":
                return await impl.GetConfig();
            case "caster_mode.set_config":
            {
                // The type pattern also fails when args is null, so a missing argument object is
                // reported as a bad request and does not cause a null dereference.
                if (args is not SetConfig_Args p0)
                    throw RpcException.BadRequest("Method 'caster_mode.set_config' requires arguments of type 'SetConfig_Args'");
                await impl.SetConfig(p0.Update);
                // SetConfig returns no value, so null is what the caller gets back for this
                // method.
                return null;
            }
            case "caster_mode.get_active_overlays":
                return await impl.GetActiveOverlays();
            case "caster_mode.execute":
            {
                if (args is not Execute_Args p0)
                    throw RpcException.BadRequest("Method 'caster_mode.execute' requires arguments of type 'Execute_Args'");
                // Returns whatever Execute produced, as object.
                return await impl.Execute(p0.Cmd);
            }
            case "caster_mode.subscribe_local_panel_state":
                // The result is not awaited: the object returned by SubscribeLocalPanelState is
                // handed back as the call's result. IsSubscription marks this same method name.
                return impl.SubscribeLocalPanelState();
            default:
                // An unknown name throws InvalidOperationException rather than
                // RpcException.BadRequest, which keeps a bad method name distinct from bad
                // arguments.
                throw new InvalidOperationException($"Unknown method: {method}");
        }
    }

    /// <summary>
    /// Only subscribe_local_panel_state is a subscription; every other name, including unknown
    /// ones, gives false.
    /// </summary>
    public bool IsSubscription(string method) => method switch
    {
        "caster_mode.subscribe_local_panel_state" => true,
        _ => false,
    };

    /// <summary>
    /// Names the event channel for the one subscription method. Every other name maps to null,
    /// which matches IsSubscription returning false for them.
    /// </summary>
    public string? GetChannel(string method) => method switch
    {
        "caster_mode.subscribe_local_panel_state" => "caster_mode.events",
        _ => null,
    };
    /// <summary>
    /// Every method in this group, and any unknown name, reports that authentication is needed.
    /// </summary>
    public bool RequiresAuth(string method) => true;
}
/// <summary>Arguments for caster_remote.kick.</summary>
public sealed class Kick_Args : IRpcSerializable<Kick_Args>
{
    /// <summary>
    /// Passed to Kick as read, so an absent string arrives at the implementation as null with no
    /// check in this layer.
    /// </summary>
    public string? MemberId { get; set; }

    public static IRpcSerializer<Kick_Args> Serializer { get; } = new Kick_Args__Serializer();
    private sealed class Kick_Args__Serializer : IRpcSerializer<Kick_Args>
    {
        public RpcBuffer Serialize(Kick_Args value)
        {
            var __w = new FlatBufferWriter();
            WriteFields(__w, value);
            return __w.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, Kick_Args value)
        {
            // Strings go directly into slot 0. The reader reads the same slot, so the two indices
            // must change together.
            writer.WriteString(0, value.MemberId);
        }

        public Kick_Args Deserialize(FlatBufferReader reader)
        {
            var value = new Kick_Args();
            value.MemberId = reader.ReadString(0);
            return value;
        }
    }
}

/// <summary>Arguments for caster_remote.set_caster_visibility.</summary>
public sealed class SetCasterVisibility_Args : IRpcSerializable<SetCasterVisibility_Args>
{
    public CasterRemoteVisibilityDto? Visibility { get; set; }

    public static IRpcSerializer<SetCasterVisibility_Args> Serializer { get; } = new SetCasterVisibility_Args__Serializer();
    private sealed class SetCasterVisibility_Args__Serializer : IRpcSerializer<SetCasterVisibility_Args>
    {
        public RpcBuffer Serialize(SetCasterVisibility_Args value)
        {
            var __w = new FlatBufferWriter();
            WriteFields(__w, value);
            return __w.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, SetCasterVisibility_Args value)
        {
            writer.WriteTable(0, value.Visibility, (w, v) => CasterRemoteVisibilityDto.Serializer.WriteFields(w, v));
        }

        public SetCasterVisibility_Args Deserialize(FlatBufferReader reader)
        {
            var value = new SetCasterVisibility_Args();
            value.Visibility = reader.ReadTable(0, r => CasterRemoteVisibilityDto.Serializer.Deserialize(r));
            return value;
        }
    }
}

/// <summary>Arguments for caster_remote.set_caster_profiles.</summary>
public sealed class SetCasterProfiles_Args : IRpcSerializable<SetCasterProfiles_Args>
{
    /// <summary>
    /// Can be null when a caller builds the object. After Deserialize, however, it is never null,
    /// because an absent vector becomes an empty array.
    /// </summary>
    public CasterAccessProfileDto[]? Profiles { get; set; }

    public static IRpcSerializer<SetCasterProfiles_Args> Serializer { get; } = new SetCasterProfiles_Args__Serializer();
    private sealed class SetCasterProfiles_Args__Serializer : IRpcSerializer<SetCasterProfiles_Args>
    {
        public RpcBuffer Serialize(SetCasterProfiles_Args value)
        {
            var __w = new FlatBufferWriter();
            WriteFields(__w, value);
            return __w.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, SetCasterProfiles_Args value)
        {
            // Writes a vector of nested tables. Each element is written by
            // CasterAccessProfileDto's WriteFields, in array order.
            writer.WriteTableVector(0, value.Profiles, (w, v) => CasterAccessProfileDto.Serializer.WriteFields(w, v));
        }

        public SetCasterProfiles_Args Deserialize(FlatBufferReader reader)
        {
            var value = new SetCasterProfiles_Args();
            // ReadTableVector's sequence is copied into an array. If it returns null, the ?. and
            // ?? turn that into Array.Empty, so SetCasterProfiles receives an empty array rather
            // than null.
            value.Profiles = reader.ReadTableVector(0, r => CasterAccessProfileDto.Serializer.Deserialize(r))?.ToArray() ?? Array.Empty<CasterAccessProfileDto>();
            return value;
        }
    }
}

/// <summary>Arguments for caster_remote.set_caster_auto_start.</summary>
public sealed class SetCasterAutoStart_Args : IRpcSerializable<SetCasterAutoStart_Args>
{
    /// <summary>
    /// A plain bool with no nullable form. A false value and a value the sender never set cannot be
    /// told apart here.
    /// </summary>
    public bool Enabled { get; set; }

    public static IRpcSerializer<SetCasterAutoStart_Args> Serializer { get; } = new SetCasterAutoStart_Args__Serializer();
    private sealed class SetCasterAutoStart_Args__Serializer : IRpcSerializer<SetCasterAutoStart_Args>
    {
        public RpcBuffer Serialize(SetCasterAutoStart_Args value)
        {
            var __w = new FlatBufferWriter();
            WriteFields(__w, value);
            return __w.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, SetCasterAutoStart_Args value)
        {
            // Slot 0 holds the flag. ReadBool reads from the same slot in Deserialize.
            writer.WriteBool(0, value.Enabled);
        }

        public SetCasterAutoStart_Args Deserialize(FlatBufferReader reader)
        {
            var value = new SetCasterAutoStart_Args();
            value.Enabled = reader.ReadBool(0);
            return value;
        }
    }
}

/// <summary>
/// Auto-generated RPC dispatcher for caster_remote.
/// </summary>
public sealed class CasterRemoteRpcDispatcher : IRpcDispatcher
{
    /// <summary>
    /// A shared, stateless dispatcher for the caster_remote group.
    /// </summary>
    public static CasterRemoteRpcDispatcher Instance { get; } = new();

    /// <summary>
    /// Three methods take no arguments and have null entries. The other four name the argument
    /// class that InvokeAsync checks for.
    /// </summary>
    private static readonly Dictionary<string, Type?> _parameterTypes = new()
    {
        ["caster_remote.status"] = null,
        ["caster_remote.start_session"] = null,
        ["caster_remote.stop_session"] = null,
        ["caster_remote.kick"] = typeof(Kick_Args),
        ["caster_remote.set_caster_visibility"] = typeof(SetCasterVisibility_Args),
        ["caster_remote.set_caster_profiles"] = typeof(SetCasterProfiles_Args),
        ["caster_remote.set_caster_auto_start"] = typeof(SetCasterAutoStart_Args),
    };
    public IReadOnlyDictionary<string, Type?> ParameterTypes => _parameterTypes;

    /// <summary>
    /// Follows the same pattern as the caster_mode dispatcher. status and start_session return
    /// their results, while stop_session and kick yield null. The three setters return whatever the
    /// implementation returns.
    /// </summary>
    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        // Throws InvalidCastException if the object passed in does not implement ICasterRemoteRpc.
        var impl = (ICasterRemoteRpc)implementation;
        switch (method)
        {
            case "caster_remote.status":
                return await impl.Status();
            case "caster_remote.start_session":
                return await impl.StartSession();
            case "caster_remote.stop_session":
                // StopSession has no result to return, so the awaited call is followed by an
                // explicit null.
                await impl.StopSession();
                return null;
            case "caster_remote.kick":
            {
                // Null args fails this pattern too and becomes a BadRequest naming the expected
                // type.
                if (args is not Kick_Args p0)
                    throw RpcException.BadRequest("Method 'caster_remote.kick' requires arguments of type 'Kick_Args'");
                await impl.Kick(p0.MemberId);
                return null;
            }
            case "caster_remote.set_caster_visibility":
            {
                if (args is not SetCasterVisibility_Args p0)
                    throw RpcException.BadRequest("Method 'caster_remote.set_caster_visibility' requires arguments of type 'SetCasterVisibility_Args'");
                return await impl.SetCasterVisibility(p0.Visibility);
            }
            case "caster_remote.set_caster_profiles":
            {
                if (args is not SetCasterProfiles_Args p0)
                    throw RpcException.BadRequest("Method 'caster_remote.set_caster_profiles' requires arguments of type 'SetCasterProfiles_Args'");
                // After deserialization this is an empty array, never null, even when the sender
                // wrote no vector.
                return await impl.SetCasterProfiles(p0.Profiles);
            }
            case "caster_remote.set_caster_auto_start":
            {
                if (args is not SetCasterAutoStart_Args p0)
                    throw RpcException.BadRequest("Method 'caster_remote.set_caster_auto_start' requires arguments of type 'SetCasterAutoStart_Args'");
                return await impl.SetCasterAutoStart(p0.Enabled);
            }
            default:
                throw new InvalidOperationException($"Unknown method: {method}");
        }
    }

    /// <summary>
    /// This group has no subscriptions, so every name gives false.
    /// </summary>
    public bool IsSubscription(string method) => method switch
    {
        _ => false,
    };

    /// <summary>
    /// With no subscriptions there is no channel, so every name gives null.
    /// </summary>
    public string? GetChannel(string method) => method switch
    {
        _ => null,
    };
    /// <summary>
    /// Authentication is required for every method in this group.
    /// </summary>
    public bool RequiresAuth(string method) => true;
}
/// <summary>Arguments for championDetail.set_manual.</summary>
public sealed class SetManual_Args : IRpcSerializable<SetManual_Args>
{
    /// <summary>
    /// Sent and read as an int in slot 0. No range check is made at this layer, so negative or
    /// out-of-range indices reach SetManual unchanged.
    /// </summary>
    public int PlayerIndex { get; set; }

    public static IRpcSerializer<SetManual_Args> Serializer { get; } = new SetManual_Args__Serializer();
    private sealed class SetManual_Args__Serializer : IRpcSerializer<SetManual_Args>
    {
        public RpcBuffer Serialize(SetManual_Args value)
        {
            var __w = new FlatBufferWriter();
            WriteFields(__w, value);
            return __w.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, SetManual_Args value)
        {
            writer.WriteInt(0, value.PlayerIndex);
        }

        public SetManual_Args Deserialize(FlatBufferReader reader)
        {
            var value = new SetManual_Args();
            value.PlayerIndex = reader.ReadInt(0);
            return value;
        }
    }
}

/// <summary>
/// Auto-generated RPC dispatcher for championDetail.
/// </summary>
public sealed class ChampionDetailRpcDispatcher : IRpcDispatcher
{
    /// <summary>
    /// A shared, stateless dispatcher for the championDetail group.
    /// </summary>
    public static ChampionDetailRpcDispatcher Instance { get; } = new();

    /// <summary>
    /// Only set_manual takes arguments. The other five methods, including the subscription, take
    /// none.
    /// </summary>
    private static readonly Dictionary<string, Type?> _parameterTypes = new()
    {
        ["championDetail.get_state"] = null,
        ["championDetail.get_roster"] = null,
        ["championDetail.set_auto"] = null,
        ["championDetail.set_manual"] = typeof(SetManual_Args),
        ["championDetail.set_hidden"] = null,
        ["championDetail.subscribe_state"] = null,
    };
    public IReadOnlyDictionary<string, Type?> ParameterTypes => _parameterTypes;

    /// <summary>
    /// Three methods return values: get_state and get_roster are awaited, while subscribe_state is
    /// returned without awaiting. set_auto, set_manual and set_hidden yield null once their task
    /// completes.
    /// </summary>
    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        var impl = (IChampionDetailRpc)implementation;
        switch (method)
        {
            case "championDetail.get_state":
                return await impl.GetState();
            case "championDetail.get_roster":
                return await impl.GetRoster();
            case "championDetail.set_auto":
                await impl.SetAuto();
                return null;
            case "championDetail.set_manual":
            {
                if (args is not SetManual_Args p0)
                    throw RpcException.BadRequest("Method 'championDetail.set_manual' requires arguments of type 'SetManual_Args'");
                await impl.SetManual(p0.PlayerIndex);
                return null;
            }
            case "championDetail.set_hidden":
                await impl.SetHidden();
                return null;
            case "championDetail.subscribe_state":
                // As with the caster_mode subscription, the object that SubscribeState returns is
                // handed back without awaiting, and IsSubscription flags this name.
                return impl.SubscribeState();
            default:
                throw new InvalidOperationException($"Unknown method: {method}");
        }
    }

    /// <summary>
    /// Only subscribe_state is a subscription; any other name gives false.
    /// </summary>
    public bool IsSubscription(string method) => method switch
    {
        "championDetail.subscribe_state" => true,
        _ => false,
    };

    /// <summary>
    /// Routes the state subscription to the championDetail.events channel, and every other name to
    /// null.
    /// </summary>
    public string? GetChannel(string method) => method switch
    {
        "championDetail.subscribe_state" => "championDetail.events",
        _ => null,
    };
    /// <summary>
    /// Every championDetail method requires authentication.
    /// </summary>
    public bool RequiresAuth(string method) => true;
}
/// <summary>Arguments for cinematicEditor.get.</summary>
public sealed class GetCinematic_Args : IRpcSerializable<GetCinematic_Args>
{
    /// <summary>
    /// Read from slot 0 and left as null when absent. No validation happens in this record.
    /// </summary>
    public string? Id { get; set; }

    public static IRpcSerializer<GetCinematic_Args> Serializer { get; } = new GetCinematic_Args__Serializer();
    private sealed class GetCinematic_Args__Serializer : IRpcSerializer<GetCinematic_Args>
    {
        public RpcBuffer Serialize(GetCinematic_Args value)
        {
            var __w = new FlatBufferWriter();
            WriteFields(__w, value);
            return __w.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, GetCinematic_Args value)
        {
            writer.WriteString(0, value.Id);
        }

        public GetCinematic_Args Deserialize(FlatBufferReader reader)
        {
            var value = new GetCinematic_Args();
            value.Id = reader.ReadString(0);
            return value;
        }
    }
}

/// <summary>Arguments for cinematicEditor.create.</summary>
public sealed class CreateCinematic_Args : IRpcSerializable<CreateCinematic_Args>
{
    /// <summary>
    /// A free-form string in slot 0, carried as-is.
    /// </summary>
    public string? Name { get; set; }

    public static IRpcSerializer<CreateCinematic_Args> Serializer { get; } = new CreateCinematic_Args__Serializer();
    private sealed class CreateCinematic_Args__Serializer : IRpcSerializer<CreateCinematic_Args>
    {
        public RpcBuffer Serialize(CreateCinematic_Args value)
        {
            var __w = new FlatBufferWriter();
            WriteFields(__w, value);
            return __w.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, CreateCinematic_Args value)
        {
            writer.WriteString(0, value.Name);
        }

        public CreateCinematic_Args Deserialize(FlatBufferReader reader)
        {
            var value = new CreateCinematic_Args();
            value.Name = reader.ReadString(0);
            return value;
        }
    }
}

/// <summary>Arguments for cinematicEditor.duplicate.</summary>
public sealed class DuplicateCinematic_Args : IRpcSerializable<DuplicateCinematic_Args>
{
    /// <summary>
    /// Two string fields in slots 0 and 1. The slot order is fixed by WriteFields and Deserialize,
    /// not by the order the properties are declared in.
    /// </summary>
    public string? SourceId { get; set; }
    public string? TargetName { get; set; }

    public static IRpcSerializer<DuplicateCinematic_Args> Serializer { get; } = new DuplicateCinematic_Args__Serializer();
    private sealed class DuplicateCinematic_Args__Serializer : IRpcSerializer<DuplicateCinematic_Args>
    {
        public RpcBuffer Serialize(DuplicateCinematic_Args value)
        {
            var __w = new FlatBufferWriter();
            WriteFields(__w, value);
            // Two slots are filled, so Finish receives 2. That count has to match the highest slot
            // index plus one that WriteFields uses.
            return __w.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, DuplicateCinematic_Args value)
        {
            writer.WriteString(0, value.SourceId);
            // Slot 1 must match the ReadString(1) in Deserialize. Swapping the indices on one side
            // only would exchange the two fields.
            writer.WriteString(1, value.TargetName);
        }

        public DuplicateCinematic_Args Deserialize(FlatBufferReader reader)
        {
            var value = new DuplicateCinematic_Args();
            value.SourceId = reader.ReadString(0);
            value.TargetName = reader.ReadString(1);
            return value;
        }
    }
}

/// <summary>Arguments for cinematicEditor.delete.</summary>
public sealed class DeleteCinematic_Args : IRpcSerializable<DeleteCinematic_Args>
{
    /// <summary>
    /// Read from slot 0. Null passes through when the string is absent.
    /// </summary>
    public string? Id { get; set; }

    public static IRpcSerializer<DeleteCinematic_Args> Serializer { get; } = new DeleteCinematic_Args__Serializer();
    private sealed class DeleteCinematic_Args__Serializer : IRpcSerializer<DeleteCinematic_Args>
    {
        public RpcBuffer Serialize(DeleteCinematic_Args value)
        {
            var __w = new FlatBufferWriter();
            WriteFields(__w, value);
            return __w.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, DeleteCinematic_Args value)
        {
            writer.WriteString(0, value.Id);
        }

        public DeleteCinematic_Args Deserialize(FlatBufferReader reader)
        {
            var value = new DeleteCinematic_Args();
            value.Id = reader.ReadString(0);
            return value;
        }
    }
}

/// <summary>Arguments for cinematicEditor.add_bound_text.</summary>
public sealed class AddBoundText_Args : IRpcSerializable<AddBoundText_Args>
{
    /// <summary>
    /// Carried as an opaque string. This record neither decodes nor validates it, so any format
    /// checks happen in whatever code consumes it.
    /// </summary>
    public string? RequestB64 { get; set; }

    public static IRpcSerializer<AddBoundText_Args> Serializer { get; } = new AddBoundText_Args__Serializer();
    private sealed class AddBoundText_Args__Serializer : IRpcSerializer<AddBoundText_Args>
    {
        public RpcBuffer Serialize(AddBoundText_Args value)
        {
            var __w = new FlatBufferWriter();
            WriteFields(__w, value);
            return __w.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, AddBoundText_Args value)
        {
            writer.WriteString(0, value.RequestB64);
        }

        public AddBoundText_Args Deserialize(FlatBufferReader reader)
        {
            var value = new AddBoundText_Args();
            value.RequestB64 = reader.ReadString(0);
            return value;
        }
    }
}

/// <summary>Arguments for cinematicEditor.add_logo_billboard.</summary>
public sealed class AddLogoBillboard_Args : IRpcSerializable<AddLogoBillboard_Args>
{
    /// <summary>
    /// Stored and read exactly like the AddBoundText_Args field: one string in slot 0 with no
    /// processing.
    /// </summary>
    public string? RequestB64 { get; set; }

    public static IRpcSerializer<AddLogoBillboard_Args> Serializer { get; } = new AddLogoBillboard_Args__Serializer();
    private sealed class AddLogoBillboard_Args__Serializer : IRpcSerializer<AddLogoBillboard_Args>
    {
        public RpcBuffer Serialize(AddLogoBillboard_Args value)
        {
            var __w = new FlatBufferWriter();
            WriteFields(__w, value);
            return __w.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, AddLogoBillboard_Args value)
        {
            writer.WriteString(0, value.RequestB64);
        }

        public AddLogoBillboard_Args Deserialize(FlatBufferReader reader)
        {
            var value = new AddLogoBillboard_Args();
            value.RequestB64 = reader.ReadString(0);
            return value;
        }
    }
}

/// <summary>Arguments for cinematicEditor.add_player_video.</summary>
public sealed class AddPlayerVideo_Args : IRpcSerializable<AddPlayerVideo_Args>
{
    /// <summary>
    /// One opaque string in slot 0. The serializer passes it through without decoding it.
    /// </summary>
    public string? RequestB64 { get; set; }

    public static IRpcSerializer<AddPlayerVideo_Args> Serializer { get; } = new AddPlayerVideo_Args__Serializer();
    private sealed class AddPlayerVideo_Args__Serializer : IRpcSerializer<AddPlayerVideo_Args>
    {
        public RpcBuffer Serialize(AddPlayerVideo_Args value)
        {
            var __w = new FlatBufferWriter();
            WriteFields(__w, value);
            return __w.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, AddPlayerVideo_Args value)
        {
            writer.WriteString(0, value.RequestB64);
        }

        public AddPlayerVideo_Args Deserialize(FlatBufferReader reader)
        {
            var value = new AddPlayerVideo_Args();
            value.RequestB64 = reader.ReadString(0);
            return value;
        }
    }
}

/// <summary>Arguments for cinematicEditor.remove_prop.</summary>
public sealed class RemoveProp_Args : IRpcSerializable<RemoveProp_Args>
{
    /// <summary>
    /// Both strings are independent and nullable. Id uses slot 0 and PropId uses slot 1.
    /// </summary>
    public string? Id { get; set; }
    public string? PropId { get; set; }

    public static IRpcSerializer<RemoveProp_Args> Serializer { get; } = new RemoveProp_Args__Serializer();
    private sealed class RemoveProp_Args__Serializer : IRpcSerializer<RemoveProp_Args>
    {
        public RpcBuffer Serialize(RemoveProp_Args value)
        {
            var __w = new FlatBufferWriter();
            WriteFields(__w, value);
            // Two fields, so Finish receives 2, the same as in DuplicateCinematic_Args.
            return __w.Finish(2);
        }

        public void WriteFields(FlatBufferWriter writer, RemoveProp_Args value)
        {
            writer.WriteString(0, value.Id);
            writer.WriteString(1, value.PropId);
        }

        public RemoveProp_Args Deserialize(FlatBufferReader reader)
        {
            var value = new RemoveProp_Args();
            // Reads mirror WriteFields slot for slot: Id comes from 0 and PropId from 1.
            value.Id = reader.ReadString(0);
            value.PropId = reader.ReadString(1);
            return value;
        }
    }
}
