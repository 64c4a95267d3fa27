namespace MiviDex.GameLib.Ingame.State.Event;

/// <summary>
/// A champion died: who (network id, player, team, champion) and when (game time).
/// </summary>
public class KillFeedEvent
{
    public uint VictimNetworkId { get; init; }

    public string VictimName { get; init; } = string.Empty;

    public byte VictimTeam { get; init; }

    public string VictimChampion { get; init; } = string.Empty;

    public float GameTime { get; init; }
}
