namespace MiviDex.GameLib.Pregame.Data;

/// <summary>
/// The database team that plays on a side of champion select.
/// </summary>
public class ChampionSelectTeamMetaData
{
    public uint TeamId { get; set; }

    public string Name { get; set; } = "";

    public string Tag { get; set; } = "";
}
