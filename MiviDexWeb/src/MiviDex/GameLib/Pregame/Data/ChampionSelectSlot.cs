using MiviDex.Common;
using MiviDex.Common.Data;

namespace MiviDex.GameLib.Pregame.Data;

/// <summary>
/// One player of a team in champion select. Champion is the hovered or picked champion;
/// IsLocked tells a locked-in pick from a hover.
/// </summary>
public class ChampionSelectSlot
{
    /// <summary>
    /// The player's PUUID, empty when the client does not report it.
    /// </summary>
    public string Player { get; set; } = "";

    public string PlayerName { get; set; } = "";

    public Lane Lane { get; set; }

    public SimpleChampionData? Champion { get; set; }

    public bool IsLocked { get; set; }

    /// <summary>
    /// True while this player is picking.
    /// </summary>
    public bool IsActive { get; set; }
}
