namespace MiviDex.GameLib.Ingame.State;

/// <summary>
/// A page of the side info panel, which compares the two teams on one statistic.
/// </summary>
public class IngameSideInfoPage
{
    public IngameSideInfoPage(IngameSideInfoPageType type)
    {
        Type = type;
    }

    public IngameSideInfoPageType Type { get; }

    public enum IngameSideInfoPageType
    {
        None,
        Creepscore,
        Gold,
        Exp,
        Damage,
        TowerPlatings,
        RoleQuest
    }
}
