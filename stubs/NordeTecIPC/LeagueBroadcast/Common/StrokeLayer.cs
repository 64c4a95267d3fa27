// Stand-in for the maker's NordeTecIPC library (not served): the layer a stroke is drawn on (under or over the game's own interface).
namespace NordeTecIPC.LeagueBroadcast.Common;

public enum StrokeLayer : byte
{
    Game,
    Drawing
}
