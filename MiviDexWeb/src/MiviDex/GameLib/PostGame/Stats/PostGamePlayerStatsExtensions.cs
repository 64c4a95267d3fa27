using MiviDex.Common;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.GameLib.PostGame.Stats;

public static class PostGamePlayerStatsExtensions
{
    /// <summary>
    /// The player index of a side and lane: blue 0-4, red 5-9, in lane order.
    /// </summary>
    public static byte ToPlayerIndex(Team teamSide, Lane lane) => ToPlayerIndex(teamSide, (int)lane);

    public static byte ToPlayerIndex(Team teamSide, int laneIndex)
        => (byte)((teamSide == Team.Chaos ? 5 : 0) + laneIndex);

    /// <summary>The side of a player index: 0-4 blue, 5-9 red.</summary>
    public static Team ToTeamSide(byte playerIndex) => playerIndex < 5 ? Team.Order : Team.Chaos;
}
