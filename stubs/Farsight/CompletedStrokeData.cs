// Stand-in for the maker's Farsight library (not served): a finished stroke in a drawing sync state.
namespace Farsight;

public sealed class CompletedStrokeData : StrokeData
{
}
