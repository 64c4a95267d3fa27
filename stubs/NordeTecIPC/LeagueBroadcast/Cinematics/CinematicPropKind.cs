// Stand-in for the maker's NordeTecIPC library (not served): what a cinematic prop shows.
namespace NordeTecIPC.LeagueBroadcast.Cinematics;

public enum CinematicPropKind : byte
{
    BoundText,
    LogoBillboard,
    PlayerVideo,
}
