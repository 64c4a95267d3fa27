// Stand-in for the maker's NordeTecIPC library (not served): the drawing tool a stroke is drawn with.
namespace NordeTecIPC.LeagueBroadcast.Common;

public enum StrokeTool : byte
{
    Pen,
    Line,
    Arrow,
    Rectangle,
    Ellipse,
    Eraser
}
