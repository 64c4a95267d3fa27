// Stand-in for the maker's NordeTecIPC library (not served): the side of a League team. Order is the
// blue side and Chaos the red side (1 and 2, the team's place in a game plus one); Unknown is no
// side (Neutral, Ignore). The callers use several spellings of each side; they share one value.
namespace NordeTecIPC.LeagueBroadcast.Snapshot;

public enum Team
{
    Unknown = 0,
    NEUTRAL = Unknown,
    Ignore = Unknown,
    Order = 1,
    ORDER = Order,
    Blue = Order,
    BLUE = Order,
    Left = Order,
    Chaos = 2,
    CHAOS = Chaos,
    Red = Chaos,
    RED = Chaos,
    Right = Chaos,
}
