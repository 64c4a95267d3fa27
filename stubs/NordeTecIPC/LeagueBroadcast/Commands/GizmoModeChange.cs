// Stand-in for the maker's NordeTecIPC library (not served): the scene editor gizmo's handle mode.
namespace NordeTecIPC.LeagueBroadcast.Commands;

public enum GizmoModeChange : byte
{
    Move,
    Rotate,
    Scale
}
