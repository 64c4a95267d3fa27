namespace MiviDex.Common.Style.Set;

/// <summary>
/// The broadcast phase a style set belongs to.
/// </summary>
public enum SetPhaseType
{
    PreGame = 0,
    InGame = 1,
    PostGame = 2
}
