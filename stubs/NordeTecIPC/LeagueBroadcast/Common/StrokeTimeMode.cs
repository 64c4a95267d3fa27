// Stand-in for the maker's NordeTecIPC library (not served): the clock a stroke's vanish time runs on.
namespace NordeTecIPC.LeagueBroadcast.Common;

public enum StrokeTimeMode : byte
{
    WallClock,
    GameTime
}
