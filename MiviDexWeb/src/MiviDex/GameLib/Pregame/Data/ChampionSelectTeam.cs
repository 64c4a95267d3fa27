namespace MiviDex.GameLib.Pregame.Data;

/// <summary>
/// One side of champion select: its players in lane order and its bans in ban order.
/// </summary>
public class ChampionSelectTeam
{
    public ChampionSelectTeamMetaData? MetaData { get; set; }

    public List<ChampionSelectSlot> Slots { get; set; } = [];

    public List<ChampionSelectBan> Bans { get; set; } = [];
}
