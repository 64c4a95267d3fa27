/*
 * Exposes a remote control API for casters and routes each call to the live subsystem behind it.
 * Caster-mode and cinematics calls are passed straight through. Status and series snapshots are
 * built from the match and game databases and the style-set manager. Mock toggles, post-game
 * component display, in-game overlay visibility, series and result edits, style-set activation and
 * hotkey settings each check their input first and report problems as RpcException BadRequest,
 * NotFound or Unauthorized, usually before any state is changed. Post-game operations take one of
 * two paths depending on whether the post-game mock is enabled: the mock controller and rotation,
 * or the previous game from the database.
 */
using System.Reflection;
using MiviDex.Common.Config;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Hotkey;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Set;
using MiviDex.Common.Telemetry;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.GameLib.Pregame.Data.Mocking;
using MiviDex.GameLib.Pregame.State;
using MiviDex.GameLib.PostGame;
using MiviDex.GameLib.PostGame.State;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;
using MiviDex.Web.Config;
using MiviDex.Web.Websocket;
using MiviDex.Web.Websocket.Messages.Style;
using NordeTecIPC.LeagueBroadcast.Commands;
using NordeTecIPC.LeagueBroadcast.Cinematics;
using NordeTecIPC.LeagueBroadcast.Snapshot;
using Farsight.Auth;

namespace MiviDex.Web.Rpc;

/// <summary>
/// Local server-side implementation of the shared Caster API contract.
/// </summary>
public sealed partial class CompanionRpcImpl : ICompanionRpc
{
    private readonly ICasterModeRpc _casterMode;
    private readonly ICinematicsRpc _cinematics;
    private readonly AppStateContext _appState;
    private readonly ChampSelectStateMock _championSelectMock;
    private readonly IngameController _ingameController;
    private readonly IngameSerializationManager _serializationManager;
    private readonly PostGameController _postgameController;
    private readonly PostGameMockController _postgameMock;
    private readonly PostGameMockRotationService _postgameMockRotation;
    private readonly MatchDatabase _matchDatabase;
    private readonly GameDatabase _gameDatabase;
    private readonly LcuState _lcuState;
    private readonly StyleSetManager _styleSetManager;
    private readonly ActiveSet _activeSet;
    private readonly InGameSocketServer _ingameSocketServer;
    private readonly PreGameSocketServer _pregameSocketServer;
    private readonly PostGameSocketServer _postgameSocketServer;
    private readonly AppConfig _appConfig;
    private readonly IFeatureProvider _featureProvider;
    /// <summary>
    /// Optional dependency; when it is null, SelectSeries treats this process as the owner of the
    /// current game and finishes that game before switching.
    /// </summary>
    private readonly IHostedCaptureGateway? _captureGateway;

    /// <summary>
    /// Every dependency except the capture gateway is required and is stored once here; no member
    /// reassigns them later.
    /// </summary>
    public CompanionRpcImpl(
        ICasterModeRpc casterMode,
        ICinematicsRpc cinematics,
        AppStateContext appState,
        ChampSelectStateMock championSelectMock,
        IngameController ingameController,
        IngameSerializationManager serializationManager,
        PostGameController postgameController,
        PostGameMockController postgameMock,
        PostGameMockRotationService postgameMockRotation,
        MatchDatabase matchDatabase,
        GameDatabase gameDatabase,
        LcuState lcuState,
        StyleSetManager styleSetManager,
        ActiveSet activeSet,
        InGameSocketServer ingameSocketServer,
        PreGameSocketServer pregameSocketServer,
        PostGameSocketServer postgameSocketServer,
        AppConfig appConfig,
        IFeatureProvider featureProvider,
        IHostedCaptureGateway? captureGateway = null)
    {
        _casterMode = casterMode;
        _cinematics = cinematics;
        _appState = appState;
        _championSelectMock = championSelectMock;
        _ingameController = ingameController;
        _serializationManager = serializationManager;
        _postgameController = postgameController;
        _postgameMock = postgameMock;
        _postgameMockRotation = postgameMockRotation;
        _matchDatabase = matchDatabase;
        _gameDatabase = gameDatabase;
        _lcuState = lcuState;
        _styleSetManager = styleSetManager;
        _activeSet = activeSet;
        _ingameSocketServer = ingameSocketServer;
        _pregameSocketServer = pregameSocketServer;
        _postgameSocketServer = postgameSocketServer;
        _appConfig = appConfig;
        _featureProvider = featureProvider;
        _captureGateway = captureGateway;
    }

    /// <inheritdoc />
    public Task<CasterCommandResultDto> ExecuteCasterCommand(CasterCommandDto cmd)
        => _casterMode.Execute(cmd);

    /// <inheritdoc />
    public Task<CasterActiveOverlaysDto> GetActiveOverlays()
        => _casterMode.GetActiveOverlays();

    /// <inheritdoc />
    public RpcSubscription<CasterPanelStateDto> SubscribePanelState()
        => _casterMode.SubscribeLocalPanelState();

    /// <inheritdoc />
    public Task CinematicArm(string id)
        => _cinematics.Arm(id);

    /// <inheritdoc />
    public Task CinematicGo()
        => _cinematics.Go();

    /// <inheritdoc />
    public Task CinematicPlay(string id)
        => _cinematics.Play(id);

    /// <inheritdoc />
    public Task CinematicStop()
        => _cinematics.Stop();

    /// <inheritdoc />
    public RpcSubscription<CinematicPlayback> SubscribeCinematicPlayback()
        => _cinematics.SubscribePlayback();

    /// <inheritdoc />
    public Task<CompanionStatusDto> GetStatus()
        => Task.FromResult(new CompanionStatusDto
        {
            Version = WebAppGlobals.AppVersion.ToString(),
            ChampionSelectMock = _appState.IsMockingChampionSelect(),
            IngameMock = _appState.IsMockingIngame(),
            PostgameMock = _postgameMock.Enabled.Value,
            PostgameActiveComponent = _postgameController.GetActiveComponent()?.ComponentName ?? "",
            HotkeysEnabled = _appConfig.HotkeysEnabled
        });

    /// <inheritdoc />
    public async Task<CompanionSlowStateDto> GetSlowState()
    {
        // Summaries are loaded without teams, and then each match is reloaded in full, so this
        // makes one extra query per match; a match whose reload returns null is skipped, so Series
        // can be shorter than the summary list.
        var matches = await _matchDatabase.GetAllMatchesAsync(loadTeams: false);
        var series = new List<CompanionSeriesSummaryDto>();

        foreach (var matchSummary in matches)
        {
            var match = await _matchDatabase.GetMatchAsync(matchSummary.MatchId);
            if (match != null)
            {
                series.Add(BuildSeriesSummary(match));
            }
        }

        // CurrentSeriesId is null when no match is current.
        var currentMatch = await _matchDatabase.GetCurrentMatchAsync();

        return new CompanionSlowStateDto
        {
            CurrentSeriesId = currentMatch?.MatchId,
            Series = series,
            PregameStyleSets = GetStyleSetNames(SetPhaseType.Pregame),
            IngameStyleSets = GetStyleSetNames(SetPhaseType.Ingame),
            PostgameStyleSets = GetStyleSetNames(SetPhaseType.Postgame)
        };
    }

    /// <inheritdoc />
    public async Task SetMock(string phase, bool enabled)
    {
        // The phase is compared without regard to case, so "PostGame" and "postgame" both match;
        // an unknown phase throws before anything changes.
        switch (phase.ToLowerInvariant())
        {
            case "pregame":
                if (enabled)
                {
                    _championSelectMock.StartMocking(0f);
                }
                else
                {
                    _championSelectMock.StopMocking();
                }
                break;

            case "ingame":
                if (enabled)
                {
                    _ingameController.StartMocking();
                }
                else
                {
                    _ingameController.StopMocking();
                }
                break;

            case "postgame":
                // Only the post-game mock needs the Basic tier; the pre-game and in-game mocks can
                // be toggled on any tier.
                RequireBasicTier();
                if (enabled)
                {
                    // The refresh is awaited before true is pushed to Enabled, so a failed refresh
                    // leaves the flag unchanged; turning the mock off pushes false without a
                    // refresh.
                    await _postgameMock.RefreshCurrentMatchAsync();
                }
                _postgameMock.Enabled.OnNext(enabled);
                break;

            default:
                throw RpcException.BadRequest($"Unknown mock phase '{phase}'");
        }
    }

    /// <inheritdoc />
    public async Task ShowPostgameComponent(string componentType, string scope, int teamSide, int playerIndex)
    {
        // The tier check runs before the arguments are checked, so a caller without Basic gets
        // Unauthorized even when the scope is invalid.
        RequireBasicTier();

        // Scope is matched without regard to case; teamSide is read only for "team" and
        // playerIndex only for "player", so a call such as ("current", teamSide 7) is accepted and
        // the 7 is ignored.
        var normalizedScope = scope.ToLowerInvariant();
        if (normalizedScope is not ("current" or "team" or "player"))
        {
            throw RpcException.BadRequest($"Unknown post-game scope '{scope}'");
        }

        var team = Team.Blue;
        if (normalizedScope == "team")
        {
            team = teamSide switch
            {
                0 => Team.Blue,
                1 => Team.Red,
                _ => throw RpcException.BadRequest("Team side must be 0 (blue) or 1 (red)")
            };
        }

        // This range check also keeps the byte casts below lossless: an index of 12 would fail
        // here instead of reaching a cast.
        if (normalizedScope == "player" && (playerIndex < 0 || playerIndex > 9))
        {
            throw RpcException.BadRequest("Player index must be between 0 and 9");
        }

        if (_postgameMock.Enabled.Value)
        {
            // In mock mode the shown component always uses the mock's default match and game ids,
            // not the scope, and player scope also records the selected player on the mock.
            var (matchId, gameId) = _postgameMock.GetDefaultMockIds();
            if (normalizedScope == "player")
            {
                _postgameMock.SetSelectedPlayerIndex((byte)playerIndex);
            }

            _postgameController.SetActiveComponent(
                componentType,
                matchId: matchId,
                gameId: gameId,
                team: normalizedScope == "team" ? team : normalizedScope == "player" ? Team.Blue : null,
                playerPosition: normalizedScope == "player" ? (byte)playerIndex : null);
            // Pinning keeps the chosen component in the mock rotation; ClearPostgameComponent
            // undoes it through Unpin.
            _postgameMockRotation.PinExternal(componentType);
        }
        else
        {
            // Without the mock, a previous game must exist in the database, or the call fails with
            // BadRequest.
            var previousGame = await _gameDatabase.GetPreviousGameAsync()
                ?? throw RpcException.BadRequest("No previous game found");

            if (normalizedScope == "player")
            {
                // For player scope only the game id and position are passed, not the match id; the
                // other scopes pass both ids and a team only for team scope.
                await _postgameController.SetActiveComponentWithPlayerPositionAsync(
                    componentType,
                    previousGame.GameId,
                    (byte)playerIndex);
            }
            else
            {
                _postgameController.SetActiveComponent(
                    componentType,
                    matchId: previousGame.MatchId,
                    gameId: previousGame.GameId,
                    team: normalizedScope == "team" ? team : null);
            }
        }

        // Telemetry is recorded only when the display succeeds, because any earlier failure throws
        // first.
        CasterCommandTelemetry.Track("postgame_show", "remote", componentType);
    }

    /// <inheritdoc />
    public Task ClearPostgameComponent()
    {
        RequireBasicTier();

        // In mock mode clearing unpins the rotation and does not call ClearActiveComponent;
        // outside mock mode it clears the controller directly.
        if (_postgameMock.Enabled.Value)
        {
            _postgameMockRotation.Unpin();
        }
        else
        {
            _postgameController.ClearActiveComponent();
        }

        CasterCommandTelemetry.Track("postgame_clear", "remote");
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task SetOverlayShowing(string overlayName, bool show)
    {
        // The overlay name must match a public instance property of IngameStateSerializationData
        // exactly, with case counting, and that property must be of the settings-wrapper type; a
        // missing property gives null, which fails the type check and throws.
        var property = typeof(IngameStateSerializationData).GetProperty(overlayName, BindingFlags.Instance | BindingFlags.Public);
        if (property?.PropertyType != typeof(IngameStateSerializationData.IngameStateSettingsWrapper))
        {
            throw RpcException.BadRequest($"Unknown in-game overlay '{overlayName}'");
        }

        // A running game with a full IngameState is required, because the side-info pages below
        // are edited on that state.
        if (!_ingameController.TryGetState(out var baseState) || baseState is not IngameState state)
        {
            throw RpcException.BadRequest("Game not running");
        }

        // The feature gate applies only when an overlay that is now hidden is being shown; hiding
        // an overlay, or showing one that is already visible, skips it.
        if (show && !_serializationManager.IsOverlayVisible(overlayName))
        {
            var requiresFeature = CasterFeatureGate.GetRequiredFeature(overlayName);
            if (!CasterFeatureGate.IsAllowed(_featureProvider, requiresFeature))
            {
                throw RpcException.Unauthorized($"Access denied. Requires feature: {requiresFeature}");
            }
        }

        // A new data object is built with only the named wrapper set and every other property left
        // at its default, and it is applied at the current game time, or at 0 when no game info is
        // present.
        var data = new IngameStateSerializationData();
        property.SetValue(data, new IngameStateSerializationData.IngameStateSettingsWrapper { Show = show });

        _serializationManager.UpdateSerializationCondition(data, baseState.CurrentGameInfo?.Value?.GameTime ?? 0f);

        // Side-info overlays, matched by an ordinal case-sensitive prefix, rebuild the info pages
        // after the update: they are cleared, then at most the one active page type is added, and
        // None leaves them empty.
        if (overlayName.StartsWith("SideInfo", StringComparison.Ordinal))
        {
            state.ClearInfoPages();
            // The active type is read after UpdateSerializationCondition, so it reflects the
            // change just made.
            var pageType = _serializationManager.GetActiveSideInfoType();
            if (pageType != IngameSideInfoPage.IngameSideInfoPageType.None)
            {
                state.AddInfoPageType(pageType);
            }
        }

        CasterCommandTelemetry.Track("ingame_showing_update", "remote", overlayName);
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public async Task SelectSeries(uint seriesId)
    {
        RequireBasicTier();

        // An unknown id gives NotFound, while a series that is completed, or that already has a
        // winner while still open, gives BadRequest.
        var match = await _matchDatabase.GetMatchAsync(seriesId)
            ?? throw RpcException.NotFound($"Series {seriesId} was not found");

        if (match.LifecycleState == MatchLifecycleState.Completed || match.WinnerId.HasValue)
        {
            throw RpcException.BadRequest("Cannot switch to a completed match");
        }

        // The result of TryGetValue is ignored; the switch allows only None or Finished, and any
        // other game state is rejected.
        _ingameController.CurrentGameStatus.TryGetValue(out var gameState);
        switch (gameState)
        {
            case GameState.None:
            case GameState.Finished:
            {
                var lcuPhase = _lcuState.CurrentState;
                // Even with no game running, the LCU phases ChampSelect, GameStart and InProgress
                // block the switch.
                if (lcuPhase is "ChampSelect" or "GameStart" or "InProgress")
                {
                    throw RpcException.BadRequest("Cannot switch match while champion select is running");
                }

                // The comparison is != true, so a null gateway counts as owning the current game;
                // while a hosted capture is active the current game is left untouched.
                var ownsCurrentGame = _captureGateway?.IsHostedCaptureActive != true;

                var currentGame = ownsCurrentGame ? await _gameDatabase.GetCurrentGameAsync() : null;
                if (currentGame != null)
                {
                    // The open game is finished before the match is switched, so it is not left
                    // running under the old series.
                    await _gameDatabase.FinishCurrentGameAsync();
                }

                var success = await _matchDatabase.SetCurrentMatchAsync(seriesId);
                if (!success)
                {
                    // If this fails after a game was finished above, that game stays finished.
                    throw RpcException.BadRequest($"Could not select series {seriesId}");
                }
                break;
            }
            default:
                throw RpcException.BadRequest("Cannot switch match while an active game is running");
        }
    }

    /// <inheritdoc />
    public async Task SetBestOf(int bestOf)
    {
        // Only the current series can be changed here; the new type is set on the loaded object
        // and then saved together with its group.
        var match = await _matchDatabase.GetCurrentMatchAsync()
            ?? throw RpcException.NotFound("No current series");

        try
        {
            // FromInt signals an invalid count with ArgumentOutOfRangeException, which is turned
            // into BadRequest; any other exception passes through unchanged.
            match.Type = MatchupTypeExtensions.FromInt(bestOf);
        }
        catch (ArgumentOutOfRangeException)
        {
            throw RpcException.BadRequest($"Invalid best-of value {bestOf}");
        }

        var success = await _matchDatabase.UpdateMatchAsync(match, updateGroup: true);
        if (!success)
        {
            throw RpcException.BadRequest("Could not update the current series");
        }
    }

    /// <inheritdoc />
    public async Task SetGameResult(string selection, uint gameId)
    {
        // A gameId of 0 means the reference game of the current series; with no current series
        // PickSideReferenceGame gets null and returns null, which gives NotFound.
        var game = gameId != 0
            ? await _gameDatabase.GetGameAsync(gameId)
                ?? throw RpcException.NotFound($"Game {gameId} was not found")
            : PickSideReferenceGame(await _matchDatabase.GetCurrentMatchAsync())
                ?? throw RpcException.NotFound("No game found in the current series");

        switch (selection.ToLowerInvariant())
        {
            case "clear":
                // "clear" removes the winner and passes null for both winner arguments.
                await _gameDatabase.SetGameWinner(game, null, null);
                break;

            case "blue":
            case "red":
                // The side maps to a position in the game's team list: blue is index 0 and red is
                // index 1. With a single team, "red" gives index 1, and 1 <= 1 rejects the call.
                var index = selection.ToLowerInvariant() == "blue" ? 0 : 1;
                if (game.Teams.Count <= index)
                {
                    throw RpcException.BadRequest($"Game {game.GameId} has no {selection.ToLowerInvariant()} team");
                }

                await _gameDatabase.SetGameWinner(game, game.Teams[index].TeamId, null);
                break;

            default:
                throw RpcException.BadRequest($"Unknown winner selection '{selection}'");
        }
    }

    /// <inheritdoc />
    public async Task SwapSides(uint seriesId)
    {
        // A seriesId of 0 means the current series; an unknown id gives a null match, which
        // PickSideReferenceGame turns into NotFound.
        var match = seriesId != 0
            ? await _matchDatabase.GetMatchAsync(seriesId)
            : await _matchDatabase.GetCurrentMatchAsync();

        var game = PickSideReferenceGame(match)
            ?? throw RpcException.NotFound("No game found in the selected series");

        if (game.Teams.Count < 2)
        {
            throw RpcException.BadRequest("The series game has fewer than two teams");
        }

        // The whole team-id order is reversed: [A, B] becomes [B, A], and three teams [A, B, C]
        // would become [C, B, A].
        var reversed = game.Teams.Select(team => team.TeamId).Reverse().ToList();
        var success = await _gameDatabase.ReorderTeamsInGame(game, reversed);
        if (!success)
        {
            throw RpcException.BadRequest($"Could not swap sides for game {game.GameId}");
        }
    }

    /// <inheritdoc />
    public async Task ActivateStyleSet(string phase, string name)
    {
        // The phase is parsed first, so an unknown phase throws before the active set is read.
        var setPhase = ParseStylePhase(phase);

        // Activating the set that is already active returns early, so no broadcast is sent.
        if (_activeSet.ActiveSets[setPhase] == name)
        {
            return;
        }

        _activeSet.ActiveSets[setPhase] = name;

        // The message is built after the assignment, so it carries the new name, and it goes only
        // to the socket server for that phase.
        var activeSetUpdate = new ActiveStyleSetUpdateMessage(_activeSet, setPhase);
        switch (setPhase)
        {
            case SetPhaseType.Pregame:
                await _pregameSocketServer.BroadcastAsync(activeSetUpdate);
                break;
            case SetPhaseType.Ingame:
                await _ingameSocketServer.BroadcastAsync(activeSetUpdate);
                break;
            case SetPhaseType.Postgame:
                await _postgameSocketServer.BroadcastAsync(activeSetUpdate);
                break;
        }
    }

    /// <inheritdoc />
    public Task SetHotkeysEnabled(bool enabled)
    {
        // The flag is changed in memory and the whole config is saved to storage right away.
        _appConfig.HotkeysEnabled = enabled;
        ConfigUtils.SaveConfig(_appConfig);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Picks the game that provides the series context for the remote series and
    /// game-result controls: the live game if any, otherwise the first unfinished
    /// game, otherwise the first game.
    /// </summary>
    internal static MiviDex.Common.Database.Model.Game.GameWithTeams? PickSideReferenceGame(
        MatchWithGamesAndTeams? match)
    {
        // Example: with games [complete, complete, pending] and none active, the pending third
        // game is picked; if all are complete and none is active, the first is picked; a null
        // match or an empty game list gives null.
        return match?.Games.FirstOrDefault(game => game.IsActive)
            ?? match?.Games.FirstOrDefault(game => !game.IsComplete)
            ?? match?.Games.FirstOrDefault();
    }

    /// <summary>
    /// Parses a style-set phase name.
    /// </summary>
    internal static SetPhaseType ParseStylePhase(string phase)
    {
        // A friendly name that cannot be parsed gives BadRequest instead of a default phase.
        if (!SetPhaseTypeExtensions.TryFromFriendlyString(phase, out var setPhase))
        {
            throw RpcException.BadRequest($"Unknown style phase '{phase}'");
        }

        return setPhase;
    }

    /// <summary>
    /// Preset names come first and custom names follow, each group in the order the manager returns
    /// it; duplicates are kept.
    /// </summary>
    private IList<string> GetStyleSetNames(SetPhaseType phase)
    {
        var names = _styleSetManager.GetPhaseSets(phase);
        var result = new List<string>();
        result.AddRange(names.Preset);
        result.AddRange(names.Custom);
        return result;
    }

    /// <summary>
    /// Used as a guard at the start of the post-game and series operations, so it throws
    /// Unauthorized before they change any state.
    /// </summary>
    private void RequireBasicTier()
    {
        if (!_featureProvider.HasFeature(Feature.Basic))
        {
            throw RpcException.Unauthorized("This operation requires the Basic tier");
        }
    }
}
