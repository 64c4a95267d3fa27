// Stand-in for the maker's NordeTecIPC library (not served): the channel a track animates.
namespace NordeTecIPC.LeagueBroadcast.Cinematics;

public enum TrackKind : byte
{
    Translation,
    Rotation,
    Scale,
    Opacity,
    Visible,
}
