using MiviDex.GameLib.Ingame.State;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.GameLib.Ingame.Utility;

public static class IngameUtils
{
    /// <summary>
    /// The in-game team of a side's place in a two-team list: 0 the blue side (Order, 1), 1 the red
    /// side (Chaos, 2).
    /// </summary>
    public static byte GetTeamIndexFromArrayIndex(short arrayIndex) =>
        (byte)(arrayIndex == 0 ? Team.Order : Team.Chaos);

    /// <summary>
    /// The players in the order of the names given; players whose name is not there follow, in the
    /// order they came.
    /// </summary>
    public static List<TabPlayer> OrderPlayers(IEnumerable<TabPlayer> players, IReadOnlyList<string> orderedNames) =>
        players
            .Select((player, position) => (player, position, index: IndexOf(orderedNames, player.Name)))
            .OrderBy(entry => entry.index < 0 ? int.MaxValue : entry.index)
            .ThenBy(entry => entry.position)
            .Select(entry => entry.player)
            .ToList();

    private static int IndexOf(IReadOnlyList<string> names, string name)
    {
        for (var i = 0; i < names.Count; i++)
            if (names[i] == name)
                return i;
        return -1;
    }
}
