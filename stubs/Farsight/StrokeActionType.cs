// Stand-in for the maker's Farsight library (not served): a drawing action on all strokes.
namespace Farsight;

public enum StrokeActionType : byte
{
    Undo,
    Redo,
    Clear
}
