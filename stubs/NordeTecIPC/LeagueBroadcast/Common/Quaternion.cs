// Stand-in for the maker's NordeTecIPC library (not served): a rotation in game world space.
namespace NordeTecIPC.LeagueBroadcast.Common;

public sealed class Quaternion
{
    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }
    public float W { get; set; } = 1f;
}
