#nullable enable

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc.Generated;

public sealed class DrawingClientRpcDispatcher : IRpcDispatcher
{
    public static DrawingClientRpcDispatcher Instance { get; } = new();

    public IReadOnlyDictionary<string, Type?> ParameterTypes => _parameterTypes;

    private static readonly Dictionary<string, Type?> _parameterTypes = new()
    {
        ["drawing_client.send_event"] = typeof(SendEvent_Args),
        ["drawing_client.get_state"] = typeof(GetState_Args),
        ["drawing_client.set_tool"] = typeof(SetTool_Args),
        ["drawing_client.set_active"] = typeof(SetActive_Args),
        ["drawing_client.clear_drawings"] = null,
        ["drawing_client.undo"] = null,
        ["drawing_client.redo"] = null,
        ["drawing_client.set_color"] = typeof(SetColor_Args),
        ["drawing_client.set_fill_color"] = typeof(SetFillColor_Args),
        ["drawing_client.set_has_outline"] = typeof(SetHasOutline_Args),
        ["drawing_client.set_anchor_mode"] = typeof(SetAnchorMode_Args),
        ["drawing_client.set_anchor_target"] = typeof(SetAnchorTarget_Args),
        ["drawing_client.set_camera_lock"] = typeof(SetCameraLock_Args),
        ["drawing_client.set_thickness"] = typeof(SetThickness_Args),
        ["drawing_client.set_layer"] = typeof(SetLayer_Args),
        ["drawing_client.set_start_tip"] = typeof(SetStartTip_Args),
        ["drawing_client.set_end_tip"] = typeof(SetEndTip_Args),
        ["drawing_client.set_line_style"] = typeof(SetLineStyle_Args),
        ["drawing_client.set_vanish_time"] = typeof(SetVanishTime_Args),
        ["drawing_client.set_time_mode"] = typeof(SetTimeMode_Args),
        ["drawing_client.get_properties"] = null,
    };

    public async Task<object?> InvokeAsync(object implementation, string method, object? args)
    {
        var impl = (IDrawingClientRpc)implementation;

        switch (method)
        {
            case "drawing_client.send_event":
            {
                var typedArgs = args as SendEvent_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SendEvent_Args'");
                await impl.SendEvent(typedArgs.Evt);
                return null;
            }

            case "drawing_client.get_state":
            {
                var typedArgs = args as GetState_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'GetState_Args'");
                var result = await impl.GetState(typedArgs.RoomName);
                return result;
            }

            case "drawing_client.set_tool":
            {
                var typedArgs = args as SetTool_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SetTool_Args'");
                await impl.SetTool(typedArgs.Tool);
                return null;
            }

            case "drawing_client.set_active":
            {
                var typedArgs = args as SetActive_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SetActive_Args'");
                await impl.SetActive(typedArgs.IsActive);
                return null;
            }

            case "drawing_client.clear_drawings":
            {
                await impl.ClearDrawings();
                return null;
            }

            case "drawing_client.undo":
            {
                await impl.Undo();
                return null;
            }

            case "drawing_client.redo":
            {
                await impl.Redo();
                return null;
            }

            case "drawing_client.set_color":
            {
                var typedArgs = args as SetColor_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SetColor_Args'");
                await impl.SetColor(typedArgs.ColorHex);
                return null;
            }

            case "drawing_client.set_fill_color":
            {
                var typedArgs = args as SetFillColor_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SetFillColor_Args'");
                await impl.SetFillColor(typedArgs.ColorHex);
                return null;
            }

            case "drawing_client.set_has_outline":
            {
                var typedArgs = args as SetHasOutline_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SetHasOutline_Args'");
                await impl.SetHasOutline(typedArgs.HasOutline);
                return null;
            }

            case "drawing_client.set_anchor_mode":
            {
                var typedArgs = args as SetAnchorMode_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SetAnchorMode_Args'");
                await impl.SetAnchorMode(typedArgs.Enabled);
                return null;
            }

            case "drawing_client.set_anchor_target":
            {
                var typedArgs = args as SetAnchorTarget_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SetAnchorTarget_Args'");
                await impl.SetAnchorTarget(typedArgs.NetworkId);
                return null;
            }

            case "drawing_client.set_camera_lock":
            {
                var typedArgs = args as SetCameraLock_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SetCameraLock_Args'");
                await impl.SetCameraLock(typedArgs.NetworkId);
                return null;
            }

            case "drawing_client.set_thickness":
            {
                var typedArgs = args as SetThickness_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SetThickness_Args'");
                await impl.SetThickness(typedArgs.Thickness);
                return null;
            }

            case "drawing_client.set_layer":
            {
                var typedArgs = args as SetLayer_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SetLayer_Args'");
                await impl.SetLayer(typedArgs.Layer);
                return null;
            }

            case "drawing_client.set_start_tip":
            {
                var typedArgs = args as SetStartTip_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SetStartTip_Args'");
                await impl.SetStartTip(typedArgs.Tip);
                return null;
            }

            case "drawing_client.set_end_tip":
            {
                var typedArgs = args as SetEndTip_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SetEndTip_Args'");
                await impl.SetEndTip(typedArgs.Tip);
                return null;
            }

            case "drawing_client.set_line_style":
            {
                var typedArgs = args as SetLineStyle_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SetLineStyle_Args'");
                await impl.SetLineStyle(typedArgs.LineStyle);
                return null;
            }

            case "drawing_client.set_vanish_time":
            {
                var typedArgs = args as SetVanishTime_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SetVanishTime_Args'");
                await impl.SetVanishTime(typedArgs.Seconds);
                return null;
            }

            case "drawing_client.set_time_mode":
            {
                var typedArgs = args as SetTimeMode_Args
                    ?? throw RpcException.BadRequest($"Method '{method}' requires arguments of type 'SetTimeMode_Args'");
                await impl.SetTimeMode(typedArgs.TimeMode);
                return null;
            }

            case "drawing_client.get_properties":
            {
                var result = await impl.GetProperties();
                return result;
            }

            default:
                throw new InvalidOperationException($"Unknown method: {method}");
        }
    }

    public bool IsSubscription(string method) => false;

    public string? GetChannel(string method) => null;
    public bool RequiresAuth(string method) => true;
}
