// Stand-in for the maker's NordeTecIPC library (not served): an entity's place, rotation, scale and parent.
using NordeTecIPC.LeagueBroadcast.Common;

namespace NordeTecIPC.LeagueBroadcast.Entity;

public sealed class ComponentTransform
{
    public Vector3 Position { get; set; } = new();
    public Quaternion Rotation { get; set; } = new();
    public Vector3 Scale { get; set; } = new() { X = 1f, Y = 1f, Z = 1f };
    public uint? ParentId { get; set; }
}
