using MiviDex.Common.Data;

namespace MiviDex.GameLib.Pregame.Data;

/// <summary>
/// One ban of a team; Champion is null while the ban is still open.
/// </summary>
public class ChampionSelectBan
{
    public SimpleChampionData? Champion { get; set; }

    /// <summary>
    /// True while this ban is being made.
    /// </summary>
    public bool IsActive { get; set; }
}
