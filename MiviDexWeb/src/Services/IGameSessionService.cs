/*
 * Contract for a game session: list launch options, import a replay from a named stream, launch by
 * install and replay IDs, stop the game this service owns, and read the current status. Each
 * asynchronous call takes a cancellation token.
 */
namespace MiviDex.Web.Services;

public interface IGameSessionService
{
    IReadOnlyList<SceneEditorLaunchOptionDto> GetLaunchOptions();

    Task<ReplayImportResult> ImportReplayAsync(string fileName, Stream stream, CancellationToken cancellationToken);

    Task<GameSessionActionResult> LaunchAsync(string installId, string replayId, CancellationToken cancellationToken);

    Task<GameSessionActionResult> StopOwnedGameAsync(CancellationToken cancellationToken);

    GameSessionStatusDto GetStatus();
}
