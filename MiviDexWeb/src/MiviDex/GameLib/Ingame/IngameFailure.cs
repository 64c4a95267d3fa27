namespace MiviDex.GameLib.Ingame;

/// <summary>
/// Why the in-game component cannot follow a game, and since when.
/// </summary>
public sealed record IngameFailure(IngameFailureKind Kind, string Detail, DateTimeOffset OccurredAt);
