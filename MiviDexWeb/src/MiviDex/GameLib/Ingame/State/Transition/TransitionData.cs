using MiviDex.GameLib.Ingame.State.Data;

namespace MiviDex.GameLib.Ingame.State.Transition;

/// <summary>
/// What a game keeps from state to state: its damage events and, for each team (1 blue, 2 red),
/// what the team holds.
/// </summary>
public class TransitionData
{
    private readonly Dictionary<byte, TeamTransitionData> _teams = new()
    {
        [1] = new TeamTransitionData(),
        [2] = new TeamTransitionData()
    };

    public DamageTracker DamageTracker { get; } = new();

    public IEnumerable<byte> TeamIds => _teams.Keys;

    /// <summary>
    /// The team's data, or null for an id that names no team.
    /// </summary>
    public TeamTransitionData? GetTeam(byte teamId) => _teams.GetValueOrDefault(teamId);
}
