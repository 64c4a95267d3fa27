// Stand-in for the maker's Farsight library (not served): the step of a stroke a sync event carries.
namespace Farsight;

public enum StrokeSyncEventType : byte
{
    Begin,
    Points,
    End,
    Cancel
}
