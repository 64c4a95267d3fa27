using MiviDex.GameLib.Pregame.Data;

namespace MiviDex.GameLib.Pregame.State;

/// <summary>
/// The pick/ban state sent to the pre-game overlays.
/// </summary>
public class ChampSelectStateData
{
    /// <summary>
    /// True while champion select runs.
    /// </summary>
    public bool IsActive { get; set; }

    /// <summary>
    /// True when the state comes from the League client (or the mock).
    /// </summary>
    public bool IsConnected { get; set; }

    public bool IsMock { get; set; }

    /// <summary>
    /// The client's timer phase ("PLANNING", "BAN_PICK", "FINALIZATION", ...).
    /// </summary>
    public string Phase { get; set; } = "";

    /// <summary>
    /// Time left in the current phase, in milliseconds.
    /// </summary>
    public double TimeLeft { get; set; }

    public ChampionSelectTeam BlueTeam { get; set; } = new();

    public ChampionSelectTeam RedTeam { get; set; } = new();
}
