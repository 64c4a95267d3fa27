namespace MiviDex.Common.Style.Set;

/// <summary>
/// The broadcast phase a style set belongs to. The callers spell the phases two ways; both
/// spellings are one value.
/// </summary>
public enum SetPhaseType
{
    PreGame = 0,
    Pregame = PreGame,
    InGame = 1,
    Ingame = InGame,
    PostGame = 2,
    Postgame = PostGame
}
