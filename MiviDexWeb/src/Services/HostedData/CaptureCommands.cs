/*
 * Kinds of capture commands acting on games, drafts, post-game data and players, plus the only
 * hosted import mode.
 */
namespace MiviDex.Web.Services.HostedData;

public enum CaptureCommandKind
{
    SetGameActive,
    SetGameWinner,
    SwapGameSides,
    UpdateGame,
    RecordDraftEvent,
    ClearDraft,
    StorePostGame,
    ClearPostGame,
    ReconcilePlayer
}

public enum HostedImportMode
{
    CreateNew
}
