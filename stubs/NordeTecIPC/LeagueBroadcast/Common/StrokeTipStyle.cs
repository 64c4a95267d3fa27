// Stand-in for the maker's NordeTecIPC library (not served): the tip drawn at a stroke's start or end.
namespace NordeTecIPC.LeagueBroadcast.Common;

public enum StrokeTipStyle : byte
{
    None,
    Arrow,
    Circle,
    Square
}
