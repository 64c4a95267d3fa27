/*
 * Carries init-only inputs for an app status snapshot: per-phase mocking and live flags, game
 * state, in-game failure and two sub-snapshots.
 */
using MiviDex.GameLib.Ingame;
using MiviDex.Web.Websocket.Messages.UI;

namespace MiviDex.Web.Services;

public sealed class AppStatusSnapshotInputs
{
    public bool IsChampionSelectMocking { get; init; }
    public bool IsChampionSelectLive { get; init; }
    public bool IsIngameMocking { get; init; }
    public bool IsPostgameMocking { get; init; }
    public GameState GameState { get; init; }
    public IngameFailure IngameFailure { get; init; }
    /// <summary>
    /// Starts as a new instance, so an unset value is empty rather than null.
    /// </summary>
    public AppStatusAssetCacheSnapshot AssetCache { get; init; } = new();
    public AppStatusLifecycleSnapshot Lifecycle { get; init; } = new();
}
