// Stand-in for the maker's Farsight library (not served): the pen's eraser end hovering over or
// touching the tablet, as the game's drawing module reports it.
namespace Farsight;

public sealed class PenEraserStateChangedEventArgs : EventArgs
{
    public bool Hovering { get; init; }
    public bool InContact { get; init; }
}
