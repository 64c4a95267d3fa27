namespace MiviDex.GameLib.Replay.Data;

/// <summary>
/// One track of a sequence: its keys, in the order the game's replay API takes them (by time).
/// </summary>
public class ReplayItemList<T> : List<T> where T : ITimeComparable
{
    public ReplayItemList()
    {
    }

    public ReplayItemList(IEnumerable<T> items) : base(items)
    {
    }
}
