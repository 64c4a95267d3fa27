using MiviDex.Common.AppState;
using MiviDex.GameLib.Pregame.Data;
using MiviDex.GameLib.Pregame.Events;

namespace MiviDex.GameLib.Pregame.State;

/// <summary>
/// The live champion select, fed by the League client (PreGameController) or the mock. Current
/// is null outside champion select. Each update raises Updated, and an Action for every pick,
/// lock-in and ban that is new against the previous state.
/// </summary>
public class ChampSelectState
{
    private readonly object _lock = new();

    public ChampSelectStateData? Current { get; private set; }

    /// <summary>
    /// True when the running champion select is the mock's.
    /// </summary>
    public bool IsMock { get; private set; }

    public event EventHandler<ChampSelectStartedEventArgs>? Started;
    public event EventHandler<ChampSelectStateData>? Updated;
    public event EventHandler<ChampSelectEndedEventArgs>? Ended;
    public event EventHandler<PickBanActionEventArgs>? Action;

    /// <summary>
    /// Sets the new state, starting champion select first when none runs.
    /// </summary>
    public void Update(ChampSelectStateData state, bool isMock)
    {
        ChampSelectStateData? previous;
        bool started;
        // The lock covers only the swap of Current and IsMock. Events are raised after it is
        // released, so a handler that calls Update or End does not run while the lock is held.
        lock (_lock)
        {
            previous = Current;
            started = previous is null;
            // Stamped on the data as well, so Updated and Ended subscribers see mock state on the
            // object they receive.
            state.IsMock = isMock;
            Current = state;
            IsMock = isMock;
        }

        // Started is raised before any Action or Updated of the same update, so subscribers always
        // see the start first.
        if (started)
        {
            Started?.Invoke(this, new ChampSelectStartedEventArgs(isMock));
        }

        // On the first update previous is null, so every ban and slot that already has a champion
        // is reported as new.
        foreach (var action in GetNewActions(previous, state))
        {
            Action?.Invoke(this, action);
        }

        Updated?.Invoke(this, state);
    }

    /// <summary>
    /// Ends the running champion select; does nothing when none runs.
    /// </summary>
    public void End(bool completed)
    {
        ChampSelectStateData? last;
        bool isMock;
        lock (_lock)
        {
            last = Current;
            isMock = IsMock;
            // When no champion select runs, Ended is not raised.
            if (last is null)
            {
                return;
            }
            Current = null;
            IsMock = false;
        }

        Ended?.Invoke(this, new ChampSelectEndedEventArgs(last, completed, isMock));
    }

    private static IEnumerable<PickBanActionEventArgs> GetNewActions(ChampSelectStateData? previous, ChampSelectStateData current)
    {
        foreach (var action in GetNewActions(previous?.BlueTeam, current.BlueTeam, true))
        {
            yield return action;
        }
        foreach (var action in GetNewActions(previous?.RedTeam, current.RedTeam, false))
        {
            yield return action;
        }
    }

    private static IEnumerable<PickBanActionEventArgs> GetNewActions(ChampionSelectTeam? previous, ChampionSelectTeam current, bool isBlueSide)
    {
        var teamId = current.MetaData?.TeamId;

        for (int i = 0; i < current.Bans.Count; i++)
        {
            var champion = current.Bans[i].Champion;
            // Bans are compared by index. An index the previous state lacks counts as new. A ban
            // that goes back to no champion raises nothing.
            var before = previous?.Bans.ElementAtOrDefault(i)?.Champion;
            if (champion is not null && champion.Id != before?.Id)
            {
                yield return new PickBanActionEventArgs
                {
                    Action = PickBanAction.Ban,
                    IsBlueSide = isBlueSide,
                    TeamId = teamId,
                    Index = i,
                    Champion = champion
                };
            }
        }

        for (int i = 0; i < current.Slots.Count; i++)
        {
            var slot = current.Slots[i];
            var before = previous?.Slots.ElementAtOrDefault(i);
            // An empty slot raises nothing, even if it held a champion before.
            if (slot.Champion is null)
            {
                continue;
            }

            bool newChampion = slot.Champion.Id != before?.Champion?.Id;
            PickBanAction? action = null;
            // LockIn fires on the update that locks the slot, or when a locked slot shows another
            // champion. Pick fires only for a changed champion while the slot is unlocked. For
            // example, A hovered then A locked gives LockIn, and A hovered then B hovered gives
            // Pick.
            if (slot.IsLocked && (newChampion || before?.IsLocked != true))
            {
                action = PickBanAction.LockIn;
            }
            else if (!slot.IsLocked && newChampion)
            {
                action = PickBanAction.Pick;
            }

            if (action is { } type)
            {
                yield return new PickBanActionEventArgs
                {
                    Action = type,
                    IsBlueSide = isBlueSide,
                    TeamId = teamId,
                    Index = i,
                    Player = slot.Player,
                    Champion = slot.Champion
                };
            }
        }
    }
}
