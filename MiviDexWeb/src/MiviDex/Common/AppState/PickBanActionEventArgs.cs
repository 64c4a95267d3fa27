using MiviDex.Common.Data;

namespace MiviDex.Common.AppState;

/// <summary>
/// One pick, lock-in or ban in champion select. It is sent as it is to the overlays and to
/// webhooks.
/// </summary>
public class PickBanActionEventArgs : EventArgs
{
    public PickBanAction Action { get; set; }

    /// <summary>
    /// True for the blue side, false for the red side.
    /// </summary>
    public bool IsBlueSide { get; set; }

    /// <summary>
    /// The database team on that side, if known.
    /// </summary>
    public uint? TeamId { get; set; }

    /// <summary>
    /// The slot (for picks) or ban index (for bans) within the team.
    /// </summary>
    public int Index { get; set; }

    /// <summary>
    /// The picking player's PUUID; empty for bans the client does not attribute.
    /// </summary>
    public string Player { get; set; } = "";

    public SimpleChampionData Champion { get; set; } = new();

    public DateTime Time { get; set; } = DateTime.UtcNow;
}
