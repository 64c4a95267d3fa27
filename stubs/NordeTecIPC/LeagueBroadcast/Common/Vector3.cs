// Stand-in for the maker's NordeTecIPC library (not served): a point in game world space.
namespace NordeTecIPC.LeagueBroadcast.Common;

public sealed class Vector3
{
    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }
}
