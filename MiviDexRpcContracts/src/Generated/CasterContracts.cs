/*
 * Routes named RPC calls for several service areas to an implementation object, and defines the
 * argument holders those calls carry. Each dispatcher keeps a static map from method name to
 * argument type. InvokeAsync checks that the already-built argument object has the expected type,
 * unpacks its properties and calls the matching interface method. It returns null for calls with
 * no result, the awaited value for queries, and the implementation's return value, unawaited, for
 * subscriptions. Switch tables answer the per-method questions about subscriptions, channels,
 * authorization and, for the game dispatcher, lanes. Each argument class has a nested serializer
 * that writes its single field at slot 0 and reads it back from the same slot.
 */
namespace MiviDex.Rpc.Contracts.Generated;

/// <summary>
/// Handles the "caster." methods. It has no instance fields: all behaviour comes from the static
/// map and the switch tables, so one shared Instance serves every call.
/// </summary>
public sealed class CasterRpcDispatcher : IRpcDispatcher
{
    public static CasterRpcDispatcher Instance { get; } = new();
    /// <summary>
    /// Maps each method name to the argument type that InvokeAsync's matching case checks for. The
    /// string keys use the default ordinal, case-sensitive comparison. Keys and case labels must
    /// stay in step. A name listed here with no case falls to the default branch and throws. A case
    /// with no entry here has no listed argument type.
    /// </summary>
    static readonly Dictionary<string, Type> _parameterTypes = new()
    {
        ["caster.send_command"] = typeof(SendCommand_Args),
        ["caster.publish_panel_state"] = typeof(PublishPanelState_Args),
        ["caster.get_panel_state"] = typeof(GetPanelState_Args),
        ["caster.clear_panel_state"] = typeof(ClearPanelState_Args),
        ["caster.revoke_access_key"] = typeof(RevokeAccessKey_Args),
        ["caster.subscribe_commands"] = typeof(SubscribeCommands_Args),
        ["caster.subscribe_panel_state"] = typeof(SubscribePanelState_Args),
    };

    /// <summary>
    /// Returns the one static map through a read-only view, so every instance exposes the same
    /// entries.
    /// </summary>
    public IReadOnlyDictionary<string, Type> ParameterTypes => _parameterTypes;

    /// <summary>
    /// Flow is: cast the implementation, switch on the exact method string, type-check args, then
    /// call. The args object arrives already deserialized, and no bytes are parsed here. Example:
    /// "caster.get_panel_state" with GetPanelState_Args whose RoomName is "lobby" calls
    /// GetPanelState("lobby") and returns its awaited result as object?.
    /// </summary>
    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        // This is a direct cast, so an implementation that is not an ICasterRpc throws
        // InvalidCastException before the method name is examined. That happens even when the name
        // is unknown.
        var impl = (ICasterRpc)implementation;
        // Matching is exact and case-sensitive, so "Caster.Send_Command" or a name with extra
        // spaces reaches the default branch.
        switch (method)
        {
            case "caster.send_command":
            {
                // The `is not` pattern also rejects a null args value. A call with no argument
                // object therefore becomes a bad-request error, not a NullReferenceException
                // further down.
                if (args is not SendCommand_Args a) throw RpcException.BadRequest("Method 'caster.send_command' requires arguments of type 'SendCommand_Args'");
                // The call is awaited before null is returned, so a failure inside SendCommand
                // surfaces as an exception from InvokeAsync, not as a null result.
                await impl.SendCommand(a.Cmd);
                return null;
            }
            case "caster.publish_panel_state":
            {
                if (args is not PublishPanelState_Args a) throw RpcException.BadRequest("Method 'caster.publish_panel_state' requires arguments of type 'PublishPanelState_Args'");
                // Publishing gives the caller no value back; completion is signalled only by the
                // null result.
                await impl.PublishPanelState(a.State);
                return null;
            }
            case "caster.get_panel_state":
            {
                if (args is not GetPanelState_Args a) throw RpcException.BadRequest("Method 'caster.get_panel_state' requires arguments of type 'GetPanelState_Args'");
                // This is a query: the implementation's result is awaited and returned unchanged,
                // and it may itself be null.
                return await impl.GetPanelState(a.RoomName);
            }
            case "caster.clear_panel_state":
            {
                if (args is not ClearPanelState_Args a) throw RpcException.BadRequest("Method 'caster.clear_panel_state' requires arguments of type 'ClearPanelState_Args'");
                // Like the other commands, this awaits the clear and then reports nothing but
                // completion.
                await impl.ClearPanelState(a.RoomName);
                return null;
            }
            case "caster.revoke_access_key":
            {
                if (args is not RevokeAccessKey_Args a) throw RpcException.BadRequest("Method 'caster.revoke_access_key' requires arguments of type 'RevokeAccessKey_Args'");
                // Two values are unpacked from one argument object and passed in the order
                // RoomName, AccessKey.
                await impl.RevokeAccessKey(a.RoomName, a.AccessKey);
                return null;
            }
            case "caster.subscribe_commands":
            {
                if (args is not SubscribeCommands_Args a) throw RpcException.BadRequest("Method 'caster.subscribe_commands' requires arguments of type 'SubscribeCommands_Args'");
                // This is returned without await, so whatever SubscribeCommands gives back is
                // itself the result of InvokeAsync. Consuming it is left to the caller.
                return impl.SubscribeCommands(a.RoomName);
            }
            case "caster.subscribe_panel_state":
            {
                if (args is not SubscribePanelState_Args a) throw RpcException.BadRequest("Method 'caster.subscribe_panel_state' requires arguments of type 'SubscribePanelState_Args'");
                // This is the second subscription and behaves the same way: no await, and the
                // returned value is passed through as is.
                return impl.SubscribePanelState(a.RoomName);
            }
            default:
                // Unknown names throw InvalidOperationException, not RpcException.BadRequest. A
                // caller that tells the two apart sees an unknown method differently from bad
                // arguments.
                throw new InvalidOperationException($"Unknown method: {method}");
        }
    }

    /// <summary>
    /// Returns true only for the two subscribe_ methods, which are exactly the cases in InvokeAsync
    /// that return without awaiting. Any other name, including an unknown one, gets false.
    /// </summary>
    public bool IsSubscription(string method) => method switch
    {
        "caster.subscribe_commands" => true,
        "caster.subscribe_panel_state" => true,
        _ => false
    };

    /// <summary>
    /// For caster, each channel name equals its method name. Non-subscriptions and unknown names
    /// get null.
    /// </summary>
    public string? GetChannel(string method) => method switch
    {
        "caster.subscribe_commands" => @"caster.subscribe_commands",
        "caster.subscribe_panel_state" => @"caster.subscribe_panel_state",
        _ => null
    };

    /// <summary>
    /// This table lists the exceptions rather than the rule. Only these three methods run without
    /// authorization, and every other name, including unknown or newly added ones, falls to true.
    /// For example, "caster.subscribe_panel_state" gives false while "caster.subscribe_commands"
    /// gives true.
    /// </summary>
    public bool RequiresAuth(string method) => method switch
    {
        "caster.send_command" => false,
        "caster.get_panel_state" => false,
        "caster.subscribe_panel_state" => false,
        _ => true
    };
}

/// <summary>
/// Argument holder for "drawing.send_event". Its single field is a nested table, not a string.
/// </summary>
public sealed class SendEvent_Args : IRpcSerializable<SendEvent_Args>
{
    /// <summary>
    /// default! only quiets nullability checks. A newly constructed instance holds null here until
    /// the field is set or deserialized.
    /// </summary>
    public DrawingEventDto Evt { get; set; } = default!;

    /// <summary>
    /// One shared serializer per argument class is reached through this static property. The nested
    /// DTOs are reached the same way below, as DrawingEventDto.Serializer.
    /// </summary>
    public static IRpcSerializer<SendEvent_Args> Serializer { get; } = new SendEvent__Serializer();
    sealed class SendEvent__Serializer : IRpcSerializer<SendEvent_Args>
    {
        /// <summary>
        /// Uses a fresh writer for each call, lets WriteFields fill it, then finishes the buffer.
        /// Every serializer in this file passes the same argument, 1, to Finish.
        /// </summary>
        public RpcBuffer Serialize(SendEvent_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        /// <summary>
        /// Kept apart from Serialize so that an enclosing writer can embed this type. The next line
        /// does this for DrawingEventDto, calling its WriteFields inside WriteTable rather than its
        /// Serialize.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, SendEvent_Args value)
        {
            // Slot 0 holds the nested event. WriteTable hands the lambda the writer w and value v,
            // and the lambda passes both to the DTO's own field writer.
            writer.WriteTable<DrawingEventDto>(0, value.Evt, (w, v) => DrawingEventDto.Serializer.WriteFields(w, v));
        }

        /// <summary>
        /// Reads slot 0 back. This slot number must match the one WriteFields used, or the field is
        /// read from a different slot.
        /// </summary>
        public SendEvent_Args Deserialize(FlatBufferReader reader)
        {
            return new SendEvent_Args
            {
                Evt = reader.ReadTable<DrawingEventDto>(0, r => DrawingEventDto.Serializer.Deserialize(r)),
            };
        }
    }
}
/// <summary>
/// Single-string holder. Its wire layout, one string at slot 0, is the same as every other RoomName
/// holder here. Only the method name, through the dispatcher's type map, decides which class a call
/// uses.
/// </summary>
public sealed class GetState_Args : IRpcSerializable<GetState_Args>
{
    /// <summary>
    /// null! leaves a new instance holding null despite the non-nullable type. WriteFields passes
    /// whatever the field holds straight to WriteString.
    /// </summary>
    public string RoomName { get; set; } = null!;

    public static IRpcSerializer<GetState_Args> Serializer { get; } = new GetState__Serializer();
    sealed class GetState__Serializer : IRpcSerializer<GetState_Args>
    {
        public RpcBuffer Serialize(GetState_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, GetState_Args value)
        {
            // RoomName goes to slot 0, which is the slot Deserialize reads back.
            writer.WriteString(0, value.RoomName);
        }

        public GetState_Args Deserialize(FlatBufferReader reader)
        {
            return new GetState_Args
            {
                RoomName = reader.ReadString(0),
            };
        }
    }
}
/// <summary>
/// Same layout as GetState_Args. The two are told apart only by which method name maps to which
/// type.
/// </summary>
public sealed class ClearDrawingState_Args : IRpcSerializable<ClearDrawingState_Args>
{
    public string RoomName { get; set; } = null!;

    public static IRpcSerializer<ClearDrawingState_Args> Serializer { get; } = new ClearDrawingState__Serializer();
    sealed class ClearDrawingState__Serializer : IRpcSerializer<ClearDrawingState_Args>
    {
        public RpcBuffer Serialize(ClearDrawingState_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, ClearDrawingState_Args value)
        {
            // The writer and reader both use slot 0. Changing one without the other would make
            // this field read from the wrong slot.
            writer.WriteString(0, value.RoomName);
        }

        public ClearDrawingState_Args Deserialize(FlatBufferReader reader)
        {
            return new ClearDrawingState_Args
            {
                RoomName = reader.ReadString(0),
            };
        }
    }
}
/// <summary>
/// Carries the room for a drawing subscription. The dispatcher passes RoomName straight to
/// SubscribeDrawingEvents.
/// </summary>
public sealed class SubscribeDrawingEvents_Args : IRpcSerializable<SubscribeDrawingEvents_Args>
{
    public string RoomName { get; set; } = null!;

    public static IRpcSerializer<SubscribeDrawingEvents_Args> Serializer { get; } = new SubscribeDrawingEvents__Serializer();
    sealed class SubscribeDrawingEvents__Serializer : IRpcSerializer<SubscribeDrawingEvents_Args>
    {
        public RpcBuffer Serialize(SubscribeDrawingEvents_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, SubscribeDrawingEvents_Args value)
        {
            // Writes the single string field at slot 0.
            writer.WriteString(0, value.RoomName);
        }

        public SubscribeDrawingEvents_Args Deserialize(FlatBufferReader reader)
        {
            return new SubscribeDrawingEvents_Args
            {
                RoomName = reader.ReadString(0),
            };
        }
    }
}

/// <summary>
/// Handles the "drawing." methods with the same structure as the caster dispatcher: four methods,
/// one of them a subscription, and authorization required for every name.
/// </summary>
public sealed class DrawingRpcDispatcher : IRpcDispatcher
{
    public static DrawingRpcDispatcher Instance { get; } = new();
    /// <summary>
    /// Keys must match the case labels in InvokeAsync. Each value is the type that case tests args
    /// against.
    /// </summary>
    static readonly Dictionary<string, Type> _parameterTypes = new()
    {
        ["drawing.send_event"] = typeof(SendEvent_Args),
        ["drawing.get_state"] = typeof(GetState_Args),
        ["drawing.clear_drawing_state"] = typeof(ClearDrawingState_Args),
        ["drawing.subscribe_drawing_events"] = typeof(SubscribeDrawingEvents_Args),
    };

    public IReadOnlyDictionary<string, Type> ParameterTypes => _parameterTypes;

    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        // An implementation that is not an IDrawingRpc fails here with InvalidCastException before
        // any name matching.
        var impl = (IDrawingRpc)implementation;
        switch (method)
        {
            case "drawing.send_event":
            {
                // Null or mismatched args are rejected here before the nested event is read.
                if (args is not SendEvent_Args a) throw RpcException.BadRequest("Method 'drawing.send_event' requires arguments of type 'SendEvent_Args'");
                // Only the nested DTO is passed on, and the call is awaited so that its failure
                // propagates.
                await impl.SendEvent(a.Evt);
                return null;
            }
            case "drawing.get_state":
            {
                if (args is not GetState_Args a) throw RpcException.BadRequest("Method 'drawing.get_state' requires arguments of type 'GetState_Args'");
                // The state query's result is awaited and returned as is.
                return await impl.GetState(a.RoomName);
            }
            case "drawing.clear_drawing_state":
            {
                if (args is not ClearDrawingState_Args a) throw RpcException.BadRequest("Method 'drawing.clear_drawing_state' requires arguments of type 'ClearDrawingState_Args'");
                // Clearing returns null once the awaited call completes.
                await impl.ClearDrawingState(a.RoomName);
                return null;
            }
            case "drawing.subscribe_drawing_events":
            {
                if (args is not SubscribeDrawingEvents_Args a) throw RpcException.BadRequest("Method 'drawing.subscribe_drawing_events' requires arguments of type 'SubscribeDrawingEvents_Args'");
                // A subscription is passed back unawaited, so its return value is the dispatcher's
                // result.
                return impl.SubscribeDrawingEvents(a.RoomName);
            }
            default:
                // An unknown drawing method throws InvalidOperationException, as in the other
                // dispatchers.
                throw new InvalidOperationException($"Unknown method: {method}");
        }
    }

    /// <summary>
    /// Only the one subscribe method reports true. This matches the single unawaited case above.
    /// </summary>
    public bool IsSubscription(string method) => method switch
    {
        "drawing.subscribe_drawing_events" => true,
        _ => false
    };

    /// <summary>
    /// Here, unlike the other dispatchers, the channel differs from the method name:
    /// "drawing.subscribe_drawing_events" maps to "drawing.events". Anything keyed by channel must
    /// use the shorter name.
    /// </summary>
    public string? GetChannel(string method) => method switch
    {
        "drawing.subscribe_drawing_events" => @"drawing.events",
        _ => null
    };

    /// <summary>
    /// Every drawing method, and any unknown name, requires authorization. There is no per-method
    /// exception.
    /// </summary>
    public bool RequiresAuth(string method) => true;
}

/// <summary>
/// Argument holder for "game.send_mirror_state". It wraps one nested GameMirrorStateDto.
/// </summary>
public sealed class SendMirrorState_Args : IRpcSerializable<SendMirrorState_Args>
{
    /// <summary>
    /// default! leaves this null on a new instance until it is assigned or deserialized.
    /// </summary>
    public GameMirrorStateDto State { get; set; } = default!;

    public static IRpcSerializer<SendMirrorState_Args> Serializer { get; } = new SendMirrorState__Serializer();
    sealed class SendMirrorState__Serializer : IRpcSerializer<SendMirrorState_Args>
    {
        public RpcBuffer Serialize(SendMirrorState_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, SendMirrorState_Args value)
        {
            // The mirror state is embedded at slot 0 through the DTO's own WriteFields.
            writer.WriteTable<GameMirrorStateDto>(0, value.State, (w, v) => GameMirrorStateDto.Serializer.WriteFields(w, v));
        }

        public SendMirrorState_Args Deserialize(FlatBufferReader reader)
        {
            return new SendMirrorState_Args
            {
                State = reader.ReadTable<GameMirrorStateDto>(0, r => GameMirrorStateDto.Serializer.Deserialize(r)),
            };
        }
    }
}
/// <summary>
/// Room holder for the mirror-state subscription, with one string at slot 0.
/// </summary>
public sealed class SubscribeMirrorState_Args : IRpcSerializable<SubscribeMirrorState_Args>
{
    public string RoomName { get; set; } = null!;

    public static IRpcSerializer<SubscribeMirrorState_Args> Serializer { get; } = new SubscribeMirrorState__Serializer();
    sealed class SubscribeMirrorState__Serializer : IRpcSerializer<SubscribeMirrorState_Args>
    {
        public RpcBuffer Serialize(SubscribeMirrorState_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, SubscribeMirrorState_Args value)
        {
            writer.WriteString(0, value.RoomName);
        }

        public SubscribeMirrorState_Args Deserialize(FlatBufferReader reader)
        {
            return new SubscribeMirrorState_Args
            {
                RoomName = reader.ReadString(0),
            };
        }
    }
}
/// <summary>
/// Argument holder for "game.send_camera_state". GetLane routes this method to the lossy lane.
/// </summary>
public sealed class SendCameraState_Args : IRpcSerializable<SendCameraState_Args>
{
    public CameraSyncStateDto State { get; set; } = default!;

    public static IRpcSerializer<SendCameraState_Args> Serializer { get; } = new SendCameraState__Serializer();
    sealed class SendCameraState__Serializer : IRpcSerializer<SendCameraState_Args>
    {
        public RpcBuffer Serialize(SendCameraState_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, SendCameraState_Args value)
        {
            // The camera state is embedded at slot 0 using CameraSyncStateDto's field writer.
            writer.WriteTable<CameraSyncStateDto>(0, value.State, (w, v) => CameraSyncStateDto.Serializer.WriteFields(w, v));
        }

        public SendCameraState_Args Deserialize(FlatBufferReader reader)
        {
            return new SendCameraState_Args
            {
                State = reader.ReadTable<CameraSyncStateDto>(0, r => CameraSyncStateDto.Serializer.Deserialize(r)),
            };
        }
    }
}
/// <summary>
/// Room holder for the camera subscription. It has the same layout as the other RoomName classes.
/// </summary>
public sealed class SubscribeCameraState_Args : IRpcSerializable<SubscribeCameraState_Args>
{
    public string RoomName { get; set; } = null!;

    public static IRpcSerializer<SubscribeCameraState_Args> Serializer { get; } = new SubscribeCameraState__Serializer();
    sealed class SubscribeCameraState__Serializer : IRpcSerializer<SubscribeCameraState_Args>
    {
        public RpcBuffer Serialize(SubscribeCameraState_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, SubscribeCameraState_Args value)
        {
            writer.WriteString(0, value.RoomName);
        }

        public SubscribeCameraState_Args Deserialize(FlatBufferReader reader)
        {
            return new SubscribeCameraState_Args
            {
                RoomName = reader.ReadString(0),
            };
        }
    }
}
/// <summary>
/// Room holder for the active-host query. It writes and reads a single string at slot 0.
/// </summary>
public sealed class GetActiveHost_Args : IRpcSerializable<GetActiveHost_Args>
{
    public string RoomName { get; set; } = null!;

    public static IRpcSerializer<GetActiveHost_Args> Serializer { get; } = new GetActiveHost__Serializer();
    sealed class GetActiveHost__Serializer : IRpcSerializer<GetActiveHost_Args>
    {
        public RpcBuffer Serialize(GetActiveHost_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, GetActiveHost_Args value)
        {
            writer.WriteString(0, value.RoomName);
        }

        public GetActiveHost_Args Deserialize(FlatBufferReader reader)
        {
            return new GetActiveHost_Args
            {
                RoomName = reader.ReadString(0),
            };
        }
    }
}

/// <summary>
/// Handles the "game." methods: five of them, two subscriptions, and authorization for every name.
/// It also assigns each method a lane through GetLane.
/// </summary>
public sealed class GameRpcDispatcher : IRpcDispatcher
{
    public static GameRpcDispatcher Instance { get; } = new();
    static readonly Dictionary<string, Type> _parameterTypes = new()
    {
        ["game.send_mirror_state"] = typeof(SendMirrorState_Args),
        ["game.subscribe_mirror_state"] = typeof(SubscribeMirrorState_Args),
        ["game.send_camera_state"] = typeof(SendCameraState_Args),
        ["game.subscribe_camera_state"] = typeof(SubscribeCameraState_Args),
        ["game.get_active_host"] = typeof(GetActiveHost_Args),
    };

    public IReadOnlyDictionary<string, Type> ParameterTypes => _parameterTypes;

    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        // An implementation that is not an IGameRpc fails here before the method string is
        // checked.
        var impl = (IGameRpc)implementation;
        switch (method)
        {
            case "game.send_mirror_state":
            {
                if (args is not SendMirrorState_Args a) throw RpcException.BadRequest("Method 'game.send_mirror_state' requires arguments of type 'SendMirrorState_Args'");
                // Sending mirror state awaits the call and reports only completion, as null.
                await impl.SendMirrorState(a.State);
                return null;
            }
            case "game.subscribe_mirror_state":
            {
                if (args is not SubscribeMirrorState_Args a) throw RpcException.BadRequest("Method 'game.subscribe_mirror_state' requires arguments of type 'SubscribeMirrorState_Args'");
                // The mirror subscription is returned unawaited.
                return impl.SubscribeMirrorState(a.RoomName);
            }
            case "game.send_camera_state":
            {
                if (args is not SendCameraState_Args a) throw RpcException.BadRequest("Method 'game.send_camera_state' requires arguments of type 'SendCameraState_Args'");
                // Camera sends are awaited here like any other command. Their lossy lane comes
                // only from GetLane, not from this code path.
                await impl.SendCameraState(a.State);
                return null;
            }
            case "game.subscribe_camera_state":
            {
                if (args is not SubscribeCameraState_Args a) throw RpcException.BadRequest("Method 'game.subscribe_camera_state' requires arguments of type 'SubscribeCameraState_Args'");
                // The camera subscription is returned unawaited, so its value is the result.
                return impl.SubscribeCameraState(a.RoomName);
            }
            case "game.get_active_host":
            {
                if (args is not GetActiveHost_Args a) throw RpcException.BadRequest("Method 'game.get_active_host' requires arguments of type 'GetActiveHost_Args'");
                // The active-host query's result is awaited and returned unchanged.
                return await impl.GetActiveHost(a.RoomName);
            }
            default:
                throw new InvalidOperationException($"Unknown method: {method}");
        }
    }

    /// <summary>
    /// Reports true for both game subscriptions. GetLane also relies on this to choose Stream.
    /// </summary>
    public bool IsSubscription(string method) => method switch
    {
        "game.subscribe_mirror_state" => true,
        "game.subscribe_camera_state" => true,
        _ => false
    };

    /// <summary>
    /// Each game channel name equals its method name. Every other name gets null.
    /// </summary>
    public string? GetChannel(string method) => method switch
    {
        "game.subscribe_mirror_state" => @"game.subscribe_mirror_state",
        "game.subscribe_camera_state" => @"game.subscribe_camera_state",
        _ => null
    };

    /// <summary>
    /// Every game method, and any unknown name, requires authorization.
    /// </summary>
    public bool RequiresAuth(string method) => true;

    /// <summary>
    /// The arms are checked from top to bottom. The camera subscription therefore matches Lossy
    /// before the IsSubscription guard could give it Stream. "game.send_camera_state" gives Lossy,
    /// while "game.subscribe_mirror_state" is not named, passes IsSubscription and gives Stream.
    /// "game.send_mirror_state", "game.get_active_host" and any unknown name give Request.
    /// </summary>
    public RpcLane GetLane(string method) => method switch
    {
        "game.send_camera_state" => RpcLane.Lossy,
        "game.subscribe_camera_state" => RpcLane.Lossy,
        _ when IsSubscription(method) => RpcLane.Stream,
        _ => RpcLane.Request
    };
}

/// <summary>
/// Argument holder for "hostedasset.create_asset_upload". It wraps one HostedAssetUploadRequestDto.
/// </summary>
public sealed class CreateAssetUpload_Args : IRpcSerializable<CreateAssetUpload_Args>
{
    public HostedAssetUploadRequestDto Request { get; set; } = default!;

    public static IRpcSerializer<CreateAssetUpload_Args> Serializer { get; } = new CreateAssetUpload__Serializer();
    sealed class CreateAssetUpload__Serializer : IRpcSerializer<CreateAssetUpload_Args>
    {
        public RpcBuffer Serialize(CreateAssetUpload_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, CreateAssetUpload_Args value)
        {
            // The upload request is embedded at slot 0 through its own field writer.
            writer.WriteTable<HostedAssetUploadRequestDto>(0, value.Request, (w, v) => HostedAssetUploadRequestDto.Serializer.WriteFields(w, v));
        }

        public CreateAssetUpload_Args Deserialize(FlatBufferReader reader)
        {
            return new CreateAssetUpload_Args
            {
                Request = reader.ReadTable<HostedAssetUploadRequestDto>(0, r => HostedAssetUploadRequestDto.Serializer.Deserialize(r)),
            };
        }
    }
}
/// <summary>
/// Argument holder for the upload confirmation. It wraps a HostedAssetConfirmDto.
/// </summary>
public sealed class ConfirmAssetUpload_Args : IRpcSerializable<ConfirmAssetUpload_Args>
{
    public HostedAssetConfirmDto Confirm { get; set; } = default!;

    public static IRpcSerializer<ConfirmAssetUpload_Args> Serializer { get; } = new ConfirmAssetUpload__Serializer();
    sealed class ConfirmAssetUpload__Serializer : IRpcSerializer<ConfirmAssetUpload_Args>
    {
        public RpcBuffer Serialize(ConfirmAssetUpload_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, ConfirmAssetUpload_Args value)
        {
            // Slot 0 holds the confirmation table, which Deserialize reads back from the same
            // slot.
            writer.WriteTable<HostedAssetConfirmDto>(0, value.Confirm, (w, v) => HostedAssetConfirmDto.Serializer.WriteFields(w, v));
        }

        public ConfirmAssetUpload_Args Deserialize(FlatBufferReader reader)
        {
            return new ConfirmAssetUpload_Args
            {
                Confirm = reader.ReadTable<HostedAssetConfirmDto>(0, r => HostedAssetConfirmDto.Serializer.Deserialize(r)),
            };
        }
    }
}
/// <summary>
/// Argument holder for the download lookup. Its property is named Args and holds a
/// HostedAssetDownloadArgsDto.
/// </summary>
public sealed class GetAssetDownload_Args : IRpcSerializable<GetAssetDownload_Args>
{
    public HostedAssetDownloadArgsDto Args { get; set; } = default!;

    public static IRpcSerializer<GetAssetDownload_Args> Serializer { get; } = new GetAssetDownload__Serializer();
    sealed class GetAssetDownload__Serializer : IRpcSerializer<GetAssetDownload_Args>
    {
        public RpcBuffer Serialize(GetAssetDownload_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, GetAssetDownload_Args value)
        {
            // The download arguments are embedded at slot 0.
            writer.WriteTable<HostedAssetDownloadArgsDto>(0, value.Args, (w, v) => HostedAssetDownloadArgsDto.Serializer.WriteFields(w, v));
        }

        public GetAssetDownload_Args Deserialize(FlatBufferReader reader)
        {
            return new GetAssetDownload_Args
            {
                Args = reader.ReadTable<HostedAssetDownloadArgsDto>(0, r => HostedAssetDownloadArgsDto.Serializer.Deserialize(r)),
            };
        }
    }
}
/// <summary>
/// Keyed by WorkspaceId instead of a room name. The wire layout is still one string at slot 0.
/// </summary>
public sealed class ListAssets_Args : IRpcSerializable<ListAssets_Args>
{
    public string WorkspaceId { get; set; } = null!;

    public static IRpcSerializer<ListAssets_Args> Serializer { get; } = new ListAssets__Serializer();
    sealed class ListAssets__Serializer : IRpcSerializer<ListAssets_Args>
    {
        public RpcBuffer Serialize(ListAssets_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, ListAssets_Args value)
        {
            // WorkspaceId is written at slot 0 and read back from that same slot.
            writer.WriteString(0, value.WorkspaceId);
        }

        public ListAssets_Args Deserialize(FlatBufferReader reader)
        {
            return new ListAssets_Args
            {
                WorkspaceId = reader.ReadString(0),
            };
        }
    }
}

/// <summary>
/// Handles the "hostedasset." methods: four request calls, no subscriptions, and authorization for
/// every name.
/// </summary>
public sealed class HostedAssetRpcDispatcher : IRpcDispatcher
{
    public static HostedAssetRpcDispatcher Instance { get; } = new();
    static readonly Dictionary<string, Type> _parameterTypes = new()
    {
        ["hostedasset.create_asset_upload"] = typeof(CreateAssetUpload_Args),
        ["hostedasset.confirm_asset_upload"] = typeof(ConfirmAssetUpload_Args),
        ["hostedasset.get_asset_download"] = typeof(GetAssetDownload_Args),
        ["hostedasset.list_assets"] = typeof(ListAssets_Args),
    };

    public IReadOnlyDictionary<string, Type> ParameterTypes => _parameterTypes;

    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        // An implementation that is not an IHostedAssetRpc fails here with InvalidCastException.
        var impl = (IHostedAssetRpc)implementation;
        switch (method)
        {
            case "hostedasset.create_asset_upload":
            {
                if (args is not CreateAssetUpload_Args a) throw RpcException.BadRequest("Method 'hostedasset.create_asset_upload' requires arguments of type 'CreateAssetUpload_Args'");
                // In this dispatcher every case returns the implementation's awaited result, and
                // none returns a fixed null.
                return await impl.CreateAssetUpload(a.Request);
            }
            case "hostedasset.confirm_asset_upload":
            {
                if (args is not ConfirmAssetUpload_Args a) throw RpcException.BadRequest("Method 'hostedasset.confirm_asset_upload' requires arguments of type 'ConfirmAssetUpload_Args'");
                // Confirmation also yields a value, which is awaited and passed through.
                return await impl.ConfirmAssetUpload(a.Confirm);
            }
            case "hostedasset.get_asset_download":
            {
                if (args is not GetAssetDownload_Args a) throw RpcException.BadRequest("Method 'hostedasset.get_asset_download' requires arguments of type 'GetAssetDownload_Args'");
                // The nested download arguments are passed on whole, and the awaited result is
                // returned.
                return await impl.GetAssetDownload(a.Args);
            }
            case "hostedasset.list_assets":
            {
                if (args is not ListAssets_Args a) throw RpcException.BadRequest("Method 'hostedasset.list_assets' requires arguments of type 'ListAssets_Args'");
                // Listing takes only the workspace string, and its awaited result is the response.
                return await impl.ListAssets(a.WorkspaceId);
            }
            default:
                // An unknown hosted-asset method throws InvalidOperationException.
                throw new InvalidOperationException($"Unknown method: {method}");
        }
    }

    /// <summary>
    /// Only the discard arm exists, so the answer is false for every name. A subscription added
    /// here would need its own named arm, as in the other dispatchers.
    /// </summary>
    public bool IsSubscription(string method) => method switch
    {
        _ => false
    };

    /// <summary>
    /// With only the discard arm, every name gets null.
    /// </summary>
    public string? GetChannel(string method) => method switch
    {
        _ => null
    };

    /// <summary>
    /// Every hosted-asset method requires authorization.
    /// </summary>
    public bool RequiresAuth(string method) => true;
}

/// <summary>
/// Single-string holder keyed by WorkspaceId. Its wire layout is the same as ListAssets_Args.
/// </summary>
public sealed class GetSnapshot_Args : IRpcSerializable<GetSnapshot_Args>
{
    public string WorkspaceId { get; set; } = null!;

    public static IRpcSerializer<GetSnapshot_Args> Serializer { get; } = new GetSnapshot__Serializer();
    sealed class GetSnapshot__Serializer : IRpcSerializer<GetSnapshot_Args>
    {
        public RpcBuffer Serialize(GetSnapshot_Args value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(1);
        }

        public void WriteFields(FlatBufferWriter writer, GetSnapshot_Args value)
        {
            // WorkspaceId is written at slot 0, matching the slot that Deserialize reads.
            writer.WriteString(0, value.WorkspaceId);
        }

        /// <summary>
        /// Builds a new instance from slot 0. The property gets whatever ReadString returns for
        /// that slot.
        /// </summary>
        public GetSnapshot_Args Deserialize(FlatBufferReader reader)
        {
            return new GetSnapshot_Args
            {
                WorkspaceId = reader.ReadString(0),
            };
        }
    }
}
