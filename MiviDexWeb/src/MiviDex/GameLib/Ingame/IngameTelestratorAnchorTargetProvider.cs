namespace MiviDex.GameLib.Ingame;

/// <summary>
/// Anchor targets from the game the in-game controller follows: slot n is the n-th player in the
/// order the overlays show them (by team, then by position in the game's hero list).
/// </summary>
public sealed class IngameTelestratorAnchorTargetProvider : ITelestratorAnchorTargetProvider
{
    private readonly IngameController _ingameController;

    public IngameTelestratorAnchorTargetProvider(IngameController ingameController)
    {
        _ingameController = ingameController;
    }

    public bool TryGetAnchorTargetNetworkId(int slot, ref uint networkId)
    {
        if (!_ingameController.TryGetState(out var state) || state is null)
            return false;
        var players = state.Players;
        if (slot < 0 || slot >= players.Count)
            return false;
        networkId = players[slot].NetworkId;
        return true;
    }
}
