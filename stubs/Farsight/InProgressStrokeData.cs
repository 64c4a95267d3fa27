// Stand-in for the maker's Farsight library (not served): a stroke still being drawn in a drawing sync
// state.
namespace Farsight;

public sealed class InProgressStrokeData : StrokeData
{
}
