namespace MiviDex.GameLib.Ingame.State.Data;

/// <summary>
/// The epic monsters of the map whose icons the asset cache endpoint hands out.
/// </summary>
public enum IngameObjectiveType
{
    Dragon,
    Grubs,
    RiftHerald,
    BaronNashor,
    OceanDragon,
    CloudDragon,
    MountainDragon,
    InfernalDragon,
    HextechDragon,
    ChemtechDragon,
    ElderDragon,
}
