// Stand-in for the maker's NordeTecIPC library (not served): the space the scene editor gizmo moves in.
namespace NordeTecIPC.LeagueBroadcast.Commands;

public enum GizmoSpaceChange : byte
{
    Local,
    World
}
