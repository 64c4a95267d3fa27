// Stand-in for the maker's NordeTecIPC library (not served): a key of a track. Vector channels use
// X/Y/Z, scalar channels FloatValue, switches BoolValue; Easing shapes the blend to the next key.
namespace NordeTecIPC.LeagueBroadcast.Cinematics;

public class CinematicKeyframe
{
    public float Time { get; set; }
    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }
    public float FloatValue { get; set; }
    public bool BoolValue { get; set; }
    public BlendEasing Easing { get; set; }
}
