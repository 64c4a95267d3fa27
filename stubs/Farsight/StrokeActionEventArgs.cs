// Stand-in for the maker's Farsight library (not served): an undo, redo or clear done in the game.
namespace Farsight;

public sealed class StrokeActionEventArgs : EventArgs
{
    public StrokeActionType ActionType { get; init; }
}
