// Stand-in for the maker's NordeTecIPC library (not served): how a key blends to the next one.
namespace NordeTecIPC.LeagueBroadcast.Cinematics;

public enum BlendEasing : byte
{
    Linear,
    Snap,
    EaseIn,
    EaseOut,
    EaseInOut,
}
