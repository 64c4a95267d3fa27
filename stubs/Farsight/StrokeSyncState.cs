// Stand-in for the maker's Farsight library (not served): every stroke of a drawing room, given to
// the game's drawing module to replace what it shows.
namespace Farsight;

public sealed class StrokeSyncState
{
    public List<CompletedStrokeData> CompletedStrokes { get; init; } = new();
    public List<InProgressStrokeData> InProgressStrokes { get; init; } = new();
}
