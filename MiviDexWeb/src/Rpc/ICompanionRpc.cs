/*
 * RPC contract under "companion" that serves the phone companion. It bundles caster commands with
 * a panel-state stream, and cinematic arm, go, play and stop with a playback stream. It also
 * carries a quick status read and a slow-state read, plus controls for mocks, postgame components,
 * overlay visibility, series selection, best-of, game results, side swaps, style sets and hotkeys.
 */
using System.Threading.Tasks;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;
using NordeTecIPC.LeagueBroadcast.Cinematics;

namespace MiviDex.Web.Rpc;

[FlatBuffersRpc("companion")]
public interface ICompanionRpc
{
    Task<CasterCommandResultDto> ExecuteCasterCommand(CasterCommandDto cmd);
    Task<CasterActiveOverlaysDto> GetActiveOverlays();
    [RpcSubscribe]
    RpcSubscription<CasterPanelStateDto> SubscribePanelState();

    Task CinematicArm(string id);
    Task CinematicGo();
    Task CinematicPlay(string id);
    Task CinematicStop();
    [RpcSubscribe]
    RpcSubscription<CinematicPlayback> SubscribeCinematicPlayback();

    Task<CompanionStatusDto> GetStatus();
    Task<CompanionSlowStateDto> GetSlowState();
    Task SetMock(string phase, bool enabled);
    Task ShowPostgameComponent(string componentType, string scope, int teamSide, int playerIndex);
    Task ClearPostgameComponent();
    Task SetOverlayShowing(string overlayName, bool show);
    Task SelectSeries(uint seriesId);
    Task SetBestOf(int bestOf);
    Task SetGameResult(string selection, uint gameId);
    Task SwapSides(uint seriesId);
    Task ActivateStyleSet(string phase, string name);
    Task SetHotkeysEnabled(bool enabled);
}
