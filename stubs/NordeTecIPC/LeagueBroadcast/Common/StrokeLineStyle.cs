// Stand-in for the maker's NordeTecIPC library (not served): how a stroke's line is drawn.
namespace NordeTecIPC.LeagueBroadcast.Common;

public enum StrokeLineStyle : byte
{
    Solid,
    Dashed,
    Dotted
}
