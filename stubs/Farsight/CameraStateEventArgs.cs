// Stand-in for the maker's Farsight library (not served): one camera frame as the game's camera-sync
// service reports it.
namespace Farsight;

public sealed class CameraStateEventArgs : EventArgs
{
    public float PosX { get; init; }
    public float PosY { get; init; }
    public float PosZ { get; init; }
    public float RotYaw { get; init; }
    public float RotPitch { get; init; }
    public float RotRoll { get; init; }
    public float VelX { get; init; }
    public float VelY { get; init; }
    public float VelZ { get; init; }
    public bool IsTeleport { get; init; }
    public ulong UtcTimestamp { get; init; }
    public uint Sequence { get; init; }
}
