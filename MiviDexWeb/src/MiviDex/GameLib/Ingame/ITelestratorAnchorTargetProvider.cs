namespace MiviDex.GameLib.Ingame;

/// <summary>
/// Tells the telestrator which hero a player slot (0 to 9: the blue team's five, then the red
/// team's) anchors drawings to.
/// </summary>
public interface ITelestratorAnchorTargetProvider
{
    /// <summary>
    /// Sets networkId to the network id of the hero in the slot and returns true, or returns false
    /// and leaves networkId as it was when the slot has no hero.
    /// </summary>
    bool TryGetAnchorTargetNetworkId(int slot, ref uint networkId);
}
