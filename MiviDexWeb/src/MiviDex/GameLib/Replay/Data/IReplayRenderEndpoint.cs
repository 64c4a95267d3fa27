namespace MiviDex.GameLib.Replay.Data;

/// <summary>
/// What the game draws of its own interface while it shows a replay or spectates.
/// </summary>
public interface IReplayRenderEndpoint
{
    /// <summary>
    /// Shows or hides each named interface part (render property to visible); false when the game
    /// did not take the change.
    /// </summary>
    Task<bool> SetInterfaceVisibilityAsync(IReadOnlyDictionary<string, bool> visibility, CancellationToken cancellationToken);
}
