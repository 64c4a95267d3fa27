using MiviDex.GameLib.Ingame;

namespace MiviDex.Web.Services;

/// <summary>
/// Resolves a cinematic prop's player binding (team slot, player slot) to the player of the game
/// being broadcast. Team slot n is the n-th team in the order the overlays show them; player slot n
/// is the n-th player of that team (see <see cref="IngameTelestratorAnchorTargetProvider"/>).
/// </summary>
public sealed class BroadcastBindingResolver
{
    private readonly IngameController _ingameController;

    public BroadcastBindingResolver(IngameController ingameController)
    {
        _ingameController = ingameController;
    }

    /// <summary>
    /// The bound player's network id, or false when no game is followed or the slot is empty.
    /// </summary>
    public bool TryResolvePlayer(byte teamSlot, byte playerSlot, out uint networkId)
    {
        networkId = 0;
        if (!_ingameController.TryGetState(out var state) || state is null)
            return false;

        var team = state.Players.GroupBy(p => p.Team).OrderBy(g => g.Key).ElementAtOrDefault(teamSlot)?.ToList();
        if (team is null || playerSlot >= team.Count)
            return false;

        networkId = team[playerSlot].NetworkId;
        return true;
    }
}
