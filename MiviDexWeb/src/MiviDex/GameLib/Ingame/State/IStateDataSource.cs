using System.Reactive.Subjects;
using MiviDex.GameLib.Ingame.State.Data;
using MiviDex.GameLib.Ingame.State.Transition;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.GameLib.Ingame.State;

/// <summary>
/// The state of the running (or mocked) game: its latest snapshot, its players and the updates
/// handed to the overlays.
/// </summary>
public interface IStateDataSource
{
    /// <summary>
    /// The latest game snapshot; null until the game sent its first one.
    /// </summary>
    BehaviorSubject<GameInfo?> CurrentGameInfo { get; }

    /// <summary>
    /// The latest update for the overlays; subscribers get every new one.
    /// </summary>
    BehaviorSubject<IngameStateUpdateData> GameUpdate { get; }

    IReadOnlyList<TabPlayer> Players { get; }

    /// <summary>
    /// The players' in-game names by team (Order, Chaos), each in the order the overlays show them.
    /// </summary>
    Dictionary<Team, List<string>> OrderedHeroNamesByTeam { get; }

    /// <summary>
    /// Every player's in-game name in the order the overlays show them.
    /// </summary>
    List<string> OrderedHeroNames { get; }

    /// <summary>
    /// Sets the order of OrderedHeroNames (the names of every player, once each).
    /// </summary>
    void SetHeroOrder(List<string> orderedNames);

    /// <summary>
    /// The game's version as "major.minor", or an empty string before the first snapshot names it.
    /// </summary>
    string MajorMinorGameVersion { get; }

    /// <summary>
    /// The champion data of this game's heroes.
    /// </summary>
    GameChampionCache? ChampionCache { get; }

    ObjectiveBuffTracker ObjectiveBuffs { get; }

    /// <summary>
    /// What the game keeps from state to state: damage events and the teams' holdings.
    /// </summary>
    TransitionData TransitionData { get; }
}
