/*
 * Pairs a gizmo mode with a coordinate space as one immutable value, compared field by field.
 */
using NordeTecIPC.LeagueBroadcast;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Services;

internal readonly record struct GizmoStateSnapshot(
    GizmoModeChange Mode,
    GizmoSpaceChange CoordinateSpace
);
