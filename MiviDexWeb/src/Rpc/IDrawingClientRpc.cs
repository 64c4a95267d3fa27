/*
 * Internal RPC contract under "drawing_client" for the drawing tool. It sends drawing events,
 * reads a room's state, undoes, redoes and clears, and sets each brush property in its own call.
 * Tools, tips, layers, line styles and time modes are passed as raw ints, and anchor and
 * camera-lock targets as uint network ids.
 */
using System.Threading.Tasks;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Rpc;

[FlatBuffersRpc("drawing_client")]
internal interface IDrawingClientRpc
{
    Task SendEvent(DrawingEventDto evt);
    Task<DrawingStateDto> GetState(string roomName);
    Task SetTool(int tool);
    Task SetActive(bool isActive);
    Task ClearDrawings();
    Task Undo();
    Task Redo();
    Task SetColor(string colorHex);
    Task SetFillColor(string colorHex);
    Task SetHasOutline(bool hasOutline);
    Task SetAnchorMode(bool enabled);
    Task SetAnchorTarget(uint networkId);
    Task SetCameraLock(uint networkId);
    Task SetThickness(int thickness);
    Task SetLayer(int layer);
    Task SetStartTip(int tip);
    Task SetEndTip(int tip);
    Task SetLineStyle(int lineStyle);
    Task SetVanishTime(float seconds);
    Task SetTimeMode(int timeMode);
    Task<Web.Dtos.DrawingPropertiesDto> GetProperties();
}
