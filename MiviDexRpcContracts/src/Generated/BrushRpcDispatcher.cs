namespace MiviDex.Rpc.Contracts.Generated;

/// <summary>
/// Dispatcher for the remote brush room methods. Sending a command and reading or subscribing to
/// the brush state are open without sign-in; the rest require it.
/// </summary>
public sealed class BrushRpcDispatcher : IRpcDispatcher
{
    public static BrushRpcDispatcher Instance { get; } = new();
    /// <summary>
    /// These keys must match the case labels in InvokeAsync, IsSubscription, GetChannel and
    /// RequiresAuth. A method added in one place only is unknown to the others.
    /// </summary>
    static readonly Dictionary<string, Type> _parameterTypes = new()
    {
        ["brush.send_brush_command"] = typeof(SendBrushCommand_Args),
        ["brush.publish_brush_state"] = typeof(PublishBrushState_Args),
        ["brush.get_brush_state"] = typeof(GetBrushState_Args),
        ["brush.clear_brush_state"] = typeof(ClearBrushState_Args),
        ["brush.subscribe_brush_commands"] = typeof(SubscribeBrushCommands_Args),
        ["brush.subscribe_brush_state"] = typeof(SubscribeBrushState_Args),
    };

    public IReadOnlyDictionary<string, Type> ParameterTypes => _parameterTypes;

    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        // The cast throws InvalidCastException when the implementation does not implement
        // IBrushRpc.
        var impl = (IBrushRpc)implementation;
        switch (method)
        {
            case "brush.send_brush_command":
            {
                // Arguments that are missing or of the wrong type are rejected as a bad request
                // before the implementation is called.
                if (args is not SendBrushCommand_Args a) throw RpcException.BadRequest("Method 'brush.send_brush_command' requires arguments of type 'SendBrushCommand_Args'");
                await impl.SendBrushCommand(a.Cmd);
                return null;
            }
            case "brush.publish_brush_state":
            {
                if (args is not PublishBrushState_Args a) throw RpcException.BadRequest("Method 'brush.publish_brush_state' requires arguments of type 'PublishBrushState_Args'");
                await impl.PublishBrushState(a.State);
                return null;
            }
            case "brush.get_brush_state":
            {
                if (args is not GetBrushState_Args a) throw RpcException.BadRequest("Method 'brush.get_brush_state' requires arguments of type 'GetBrushState_Args'");
                return await impl.GetBrushState(a.RoomName);
            }
            case "brush.clear_brush_state":
            {
                if (args is not ClearBrushState_Args a) throw RpcException.BadRequest("Method 'brush.clear_brush_state' requires arguments of type 'ClearBrushState_Args'");
                await impl.ClearBrushState(a.RoomName);
                return null;
            }
            case "brush.subscribe_brush_commands":
            {
                if (args is not SubscribeBrushCommands_Args a) throw RpcException.BadRequest("Method 'brush.subscribe_brush_commands' requires arguments of type 'SubscribeBrushCommands_Args'");
                // Subscription results are returned as they are, without awaiting. IsSubscription
                // marks exactly these two methods.
                return impl.SubscribeBrushCommands(a.RoomName);
            }
            case "brush.subscribe_brush_state":
            {
                if (args is not SubscribeBrushState_Args a) throw RpcException.BadRequest("Method 'brush.subscribe_brush_state' requires arguments of type 'SubscribeBrushState_Args'");
                return impl.SubscribeBrushState(a.RoomName);
            }
            default:
                // An unknown name throws InvalidOperationException, not RpcException.BadRequest.
                throw new InvalidOperationException($"Unknown method: {method}");
        }
    }

    public bool IsSubscription(string method) => method switch
    {
        "brush.subscribe_brush_commands" => true,
        "brush.subscribe_brush_state" => true,
        _ => false
    };

    /// <summary>
    /// The channel name is the method name itself. Any method that is not a subscription has no
    /// channel.
    /// </summary>
    public string? GetChannel(string method) => method switch
    {
        "brush.subscribe_brush_commands" => @"brush.subscribe_brush_commands",
        "brush.subscribe_brush_state" => @"brush.subscribe_brush_state",
        _ => null
    };

    /// <summary>
    /// Anything not listed requires sign-in, so a new method is protected unless it is added here.
    /// </summary>
    public bool RequiresAuth(string method) => method switch
    {
        "brush.send_brush_command" => false,
        "brush.get_brush_state" => false,
        "brush.subscribe_brush_state" => false,
        _ => true
    };
}
