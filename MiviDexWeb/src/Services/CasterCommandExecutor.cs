/*
 * Runs caster commands that arrive from a local or a "remote" origin and answers each with a
 * Result. ExecuteAsync first applies the remote-visibility check (remote origin only), then a live
 * feature gate, then dispatches on CommandType. Each handler either fires a HotkeyEventBus event,
 * calls the serialization manager, or changes the damage tracker of the current ingame state.
 * Handlers that need game state go through TryGetIngameState and fail with "Game not running" when
 * the controller holds no IngameState. All work runs synchronously, and every returned Task is
 * already completed via Task.FromResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Farsight.Auth;
using Microsoft.Extensions.Logging;
using MiviDex.Common;
using MiviDex.Common.Dtos;
using MiviDex.Common.Hotkey;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Data;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.GameLib.PostGame;
using MiviDex.Rpc.Contracts;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.Web.Services;

/// <summary>
/// Executes <see cref="CasterCommandDto"/> values.
/// Calls serialization manager / tracker methods directly.
/// </summary>
public class CasterCommandExecutor
{
    private readonly ILogger<CasterCommandExecutor> _logger;
    /// <summary>
    /// Supplies the current game state through TryGetState; only an IngameState counts as a running
    /// game here.
    /// </summary>
    private readonly IngameController _gameController;
    /// <summary>
    /// Receives show/hide calls for recap, DPS and teamfight views, and answers overlay visibility
    /// queries.
    /// </summary>
    private readonly IngameSerializationManager _serializationManager;
    /// <summary>
    /// Holds the button, postgame-view and page lookup tables used by every handler, and resolves
    /// remote visibility per access key.
    /// </summary>
    private readonly CastermodeConfig _castermodeConfig;
    /// <summary>
    /// Feature set that CheckFeatureGate checks against on every command, so a feature lost since
    /// the button was shown is caught here.
    /// </summary>
    private readonly IFeatureProvider _featureProvider;
    /// <summary>
    /// Tracks which postgame component is currently shown; PostgameShow reads it to decide on
    /// hiding and clears it.
    /// </summary>
    private readonly PostGameActiveViewService _postGameActiveView;

    /// <summary>Status result for unauthorized actions</summary>
    public const int UnauthorizedErrorCode = 401;

    public CasterCommandExecutor(
        ILogger<CasterCommandExecutor> logger,
        IngameController gameController,
        IngameSerializationManager serializationManager,
        CastermodeConfig castermodeConfig,
        IFeatureProvider featureProvider,
        PostGameActiveViewService postGameActiveView)
    {
        _logger = logger;
        _gameController = gameController;
        _serializationManager = serializationManager;
        _castermodeConfig = castermodeConfig;
        _featureProvider = featureProvider;
        _postGameActiveView = postGameActiveView;
    }

    /// <summary>
    /// Execute one caster command.
    /// Commands with <paramref name="origin"/> = "remote" are additionally checked
    /// against the remote-caster visibility settings.
    /// </summary>
    public Task<Result> ExecuteAsync(CasterCommandDto cmd, string origin)
    {
        // Admission check #1: is a remote caster allowed at all, and are the
        // resources it is asking for visible to remote casters? Other origins
        // are never gated by remote visibility.
        if (origin == "remote")
        {
            // A null return means the command is admitted; any non-null Result is returned to the
            // caller unchanged.
            var visibilityRejection = CheckRemoteVisibility(cmd, _castermodeConfig);
            if (visibilityRejection != null)
            {
                _logger.LogWarning(
                    "[CasterExec] Rejected remote command '{CommandType}' from {Sender}: {Error}",
                    cmd.CommandType, cmd.SenderName, visibilityRejection.Error);
                return Task.FromResult(visibilityRejection);
            }
        }

        // Admission check #2: resolve the command back to its configuration +
        // required feature and re-check against the current feature set.
        var rejection = CheckFeatureGate(cmd, _castermodeConfig, _featureProvider);
        // The feature gate runs for every origin after the visibility check, so a remote command
        // that is both hidden and unlicensed is reported with the visibility reason rather than
        // the 401.
        if (rejection != null)
        {
            _logger.LogWarning(
                "[CasterExec] Rejected command '{CommandType}' from origin {Origin}: {Error}",
                cmd.CommandType, origin, rejection.Error);
            return Task.FromResult(rejection);
        }

        // Deselect commands need only the current game time, so they share WithGameTime; any
        // unlisted type falls to Drop, which logs it and returns a failure.
        var result = cmd.CommandType switch
        {
            "toggle-overlay" => ToggleOverlay(cmd, origin),
            "deactivate-all" => DeactivateAll(),
            "postgame-show" => PostgameShow(cmd, origin),
            "champion-detail-pin" => ChampionDetailPin(cmd),
            "damage-select-latest" => SelectLatest(DamageEventType.Damage, cmd),
            "damage-deselect" => WithGameTime(t => _serializationManager.HideDamageRecap(t)),
            "objective-select-latest" => SelectLatest(DamageEventType.Objective, cmd),
            "objective-deselect" => WithGameTime(t => _serializationManager.HideObjectiveDps(t)),
            "teamfight-select-latest" => SelectLatest(DamageEventType.Teamfight, cmd),
            "teamfight-start" => TeamfightStart(),
            "teamfight-stop" => TeamfightStop(),
            "teamfight-deselect" => WithGameTime(t => _serializationManager.HideTeamfightTimeline(t)),
            "page-switch" => PageSwitch(cmd, origin),
            _ => Drop(cmd)
        };

        // Only successful commands are tracked. The three bus-tracked types are skipped to avoid a
        // second record, and the postgame hide path records its own "postgame_clear" entry.
        if (result.Ok && !IsTrackedAtBus(cmd.CommandType))
        {
            // Telemetry for commands without their own (differently-shaped) trace point.
            MiviDex.Common.Telemetry.CasterCommandTelemetry.Track(cmd.CommandType, origin, null);
        }

        return Task.FromResult(result);
    }

    // ------------------------------------------------------------------
    // ToggleOverlay
    // ------------------------------------------------------------------

    private Result ToggleOverlay(CasterCommandDto cmd, string origin)
    {
        // Unknown button ids fail here; the feature gate has already let them through.
        if (!_castermodeConfig.IngameOverlayConfigsById.TryGetValue(cmd.ButtonId, out var baseConfig))
        {
            return new Result(false, $"Unknown button '{cmd.ButtonId}'");
        }

        // Page-switch buttons live in the same dictionary as overlay buttons, so they are turned
        // away here and must use the page-switch command.
        if (baseConfig.ActionType == "page-switch")
        {
            return new Result(false, $"Button '{cmd.ButtonId}' is a page-switch button, not an overlay");
        }

        var args = ApplyOverlaySettings(baseConfig, cmd);

        // Overlays named in LatestPseudoOverlayNames skip the visibility query, so a hide event is
        // fired for them even when nothing reports them visible.
        var latestPseudo = CasterActionCatalog.LatestPseudoOverlayNames.Contains(baseConfig.OverlayName);
        
        if (!latestPseudo)
        {
            var alreadyVisible = _serializationManager.IsOverlayVisible(baseConfig.OverlayName);
            // A hide request for an overlay that is not visible succeeds without an event; a show
            // request fires even when the overlay is already visible.
            if (!cmd.Show && !alreadyVisible)
            {
                return new Result(true); // idempotent no-op
            }
        }
        
        HotkeyEventBus.FireIngameHotkey(args, origin, cmd.Show);

        return new Result(true);
    }

    /// <summary>
    /// Builds the effective button config with with-expressions, leaving baseConfig itself
    /// unchanged. Precedence is a player list first, then a whole team, then an explicit clear,
    /// else the base targeting stays. Example: AllowSinglePlayers true and Players [{Team 1, valid
    /// Role}, {Team 3, valid Role}] keeps one player and sets Team to null.
    /// </summary>
    internal static CastermodeConfig.OverlayButtonConfig ApplyOverlaySettings(
        CastermodeConfig.OverlayButtonConfig baseConfig, CasterCommandDto cmd)
    {
        var config = baseConfig;

        // A negative TimePeriod on the command means no override, and the override applies only
        // when the button allows it.
        if (baseConfig.AllowTimePeriod && cmd.TimePeriod >= 0)
        {
            config = config with { TimePeriod = cmd.TimePeriod };
        }

        // Team targeting support comes from the catalog entry's AllowTeams; an overlay missing
        // from the catalog counts as not supporting it.
        var supportsMultiPlayer = CasterActionCatalog.ByOverlayName.TryGetValue(baseConfig.OverlayName, out var actionDef) && actionDef.AllowTeams;

        // With neither team nor single-player targeting allowed, only the time period can change.
        if (!(supportsMultiPlayer || baseConfig.AllowSinglePlayers))
        {
            return config;
        }
        
        // Player picks are kept only when the button allows single players: a null list counts as
        // empty, entries need team 1 or 2 and a defined Lane value, and at most the first ten
        // valid entries are kept.
        var players = baseConfig.AllowSinglePlayers
            ? (cmd.Players ?? [])
                .Where(player => (player.Team == 1 || player.Team == 2) && Enum.IsDefined((Lane)player.Role))
                .Take(10)
                .Select(player => new PlayerHotkeyDto
                {
                    Team = (Team)player.Team,
                    Role = (Lane)player.Role,
                })
                .ToList()
            : [];

        // A player selection replaces any team targeting, so Team is cleared alongside.
        if (players.Count > 0)
        {
            return config with { Team = null, Players = players };
        }
        else if (supportsMultiPlayer && cmd.Team is 1 or 2)
        {
            return config with { Team = (Team)cmd.Team, Players = null}; 
        }

        if (!cmd.ClearTargeting) // clear only if no other tweaks were asked this time around.
        {
            return config;
        }

        // Example: no valid players, Team 0 and ClearTargeting true yield a config with both Team
        // and Players reset to null.
        return config with { Team = null, Players = null };
    }

    // ------------------------------------------------------------------
    // DeactivateAll
    // ------------------------------------------------------------------

    private Result DeactivateAll()
    {
        // Snapshot first — hiding overlays mutates the set while we iterate.
        var active = _serializationManager.Common.GetActiveOverlays().ToList();
        // Each active overlay is matched to the first button config with the same OverlayName,
        // compared ordinally; overlays with no button are logged and skipped.
        foreach (var overlayName in active)
        {
            var config = _castermodeConfig.IngameOverlayConfigsById.Values
                .FirstOrDefault(b => string.Equals(b.OverlayName, overlayName, StringComparison.Ordinal));

            if (config is null)
            {
                _logger.LogDebug(
                    "[CasterExec] deactivate-all: no button config for active overlay {OverlayName}",
                    overlayName);
                continue;
            }

            // Only overlays still reported visible get a hide event, fired with a null origin.
            if (_serializationManager.IsOverlayVisible(overlayName))
            {
                HotkeyEventBus.FireIngameHotkey(config, null, false);
            }
        }

        return new Result(true);
    }

    // ------------------------------------------------------------------
    // PostgameShow
    // ------------------------------------------------------------------

    internal enum PostgameAction
    {
        /// <summary>
        /// Show fires the view, Hide clears the active view, and AlreadyHidden ends the command as
        /// a successful no-op.
        /// </summary>
        Show,
        Hide,
        AlreadyHidden
    }

    private Result PostgameShow(CasterCommandDto cmd, string origin)
    {
        if (!_castermodeConfig.PostgameOverlayConfigsById.TryGetValue(cmd.PostgameId, out var postgameConfig))
        {
            return new Result(false, $"Unknown postgame view '{cmd.PostgameId}'");
        }

        // The decision compares the requested view with the component currently recorded as
        // active.
        var action = ResolvePostgameAction(cmd.Show, postgameConfig.ComponentName, _postGameActiveView.ActiveComponentName);
        if (action == PostgameAction.AlreadyHidden)
        {
            return new Result(true);
        }
        
        // Hiding does not go through the hotkey bus; it clears the active-view record and records
        // its own telemetry entry.
        if (action == PostgameAction.Hide)
        {
            _postGameActiveView.Clear();
            MiviDex.Common.Telemetry.CasterCommandTelemetry.Track(
                "postgame_clear", origin, postgameConfig.ComponentName);
            return new Result(true);
        }

        // Apply per-command overrides when the config allows them.
        var resolvedConfig = postgameConfig;

        // A negative Team means no override; the cast applies only when the view allows team
        // choice.
        if (postgameConfig.AllowTeams && cmd.Team >= 0)
        {
            resolvedConfig = resolvedConfig with { Team = (Team)cmd.Team };
        }

        if (postgameConfig.AllowPlayers)
        {
            // Only indices 0 to 9 override the player position; any other value keeps the config's
            // own PlayerPosition.
            if (cmd.PlayerIndex >= 0 && cmd.PlayerIndex <= 9)
            {
                resolvedConfig = resolvedConfig with { PlayerPosition = (byte)cmd.PlayerIndex };
            }
        }

        HotkeyEventBus.FirePostgameHotkey(resolvedConfig, origin);
        return new Result(true);
    }

    // ------------------------------------------------------------------
    // PageSwitch
    // ------------------------------------------------------------------

    private Result PageSwitch(CasterCommandDto cmd, string origin)
    {
        // Prefer explicit PageId; fall back to ButtonId lookup for page-switch buttons.
        var pageId = cmd.PageId;
        // An explicit PageId wins. Otherwise a page-switch button's TargetPageId is used, and a
        // null target becomes "", which then fails as "No target page".
        if (string.IsNullOrWhiteSpace(pageId) && !string.IsNullOrWhiteSpace(cmd.ButtonId))
        {
            if (_castermodeConfig.IngameOverlayConfigsById.TryGetValue(cmd.ButtonId, out var btn)
                && btn.ActionType == "page-switch")
            {
                pageId = btn.TargetPageId ?? "";
            }
        }

        if (string.IsNullOrWhiteSpace(pageId))
        {
            return new Result(false, "No target page");
        }

        // The target must exist among the configured ingame pages before the switch event is
        // fired.
        if (!_castermodeConfig.IngamePages.Any(p => p.PageId == pageId))
        {
            return new Result(false, $"Unknown page '{pageId}'");
        }

        HotkeyEventBus.FireCasterPageSwitch(pageId, origin);
        return new Result(true);
    }

    // ------------------------------------------------------------------
    // ChampionDetailPin
    // ------------------------------------------------------------------

    private Result ChampionDetailPin(CasterCommandDto cmd)
    {
        // Indices 0 to 9 cover the ten players; anything else fails before an event is fired.
        if (cmd.PlayerIndex < 0 || cmd.PlayerIndex > 9)
        {
            return new Result(false, "PlayerIndex out of range");
        }

        HotkeyEventBus.FireChampionDetailHotkey(cmd.PlayerIndex);
        return new Result(true);
    }

    // ------------------------------------------------------------------
    // Damage / Objective / Teamfight tools
    // ------------------------------------------------------------------

    private Result SelectLatest(DamageEventType eventType, CasterCommandDto cmd)
    {
        if (!TryGetIngameState(out var state, out float gameTime))
        {
            return new Result(false, "Game not running");
        }

        // The most recent tracked event of the requested type is used; none yet means failure.
        var latest = state.TransitionData.DamageTracker.GetLatestEventByType(eventType);
        if (latest == null)
        {
            return new Result(false, $"No {eventType} events found");
        }

        // Objective events open either the DPS view or the damage recap depending on cmd.Dps. A
        // negative DisplayMode passes a null mode through ToDisplayMode.
        switch (eventType)
        {
            case DamageEventType.Damage:
                _serializationManager.ShowDamageRecap(latest.Id, ToDisplayMode(cmd.DisplayMode), gameTime);
                break;
            case DamageEventType.Objective:
                if (cmd.Dps)
                {
                    _serializationManager.ShowObjectiveDps(latest.Id, gameTime);
                }
                else
                {
                    _serializationManager.ShowDamageRecap(latest.Id, ToDisplayMode(cmd.DisplayMode), gameTime);
                }
                break;
            case DamageEventType.Teamfight:
                _serializationManager.ShowTeamfightTimeline(latest.Id, gameTime);
                break;
        }

        // The chosen event is returned in Entry; SerializeEntry turns such an entry into JSON.
        return new Result(true, Entry: latest);
    }

    private Result TeamfightStart()
    {
        if (!TryGetIngameState(out var state, out float gameTime))
        {
            return new Result(false, "Game not running");
        }

        // Only one teamfight can be tracked at a time; a second start fails instead of restarting
        // tracking.
        if (state.TransitionData.DamageTracker.IsTeamfightActive())
        {
            return new Result(false, "A teamfight is already being tracked");
        }

        state.TransitionData.DamageTracker.StartTeamfightTracking(gameTime);
        return new Result(true);
    }

    private Result TeamfightStop()
    {
        if (!TryGetIngameState(out var state, out float gameTime))
        {
            return new Result(false, "Game not running");
        }

        // Completion returns the finished teamfight, or null when none was being tracked, which
        // becomes the failure below.
        var teamfight = state.TransitionData.DamageTracker.CompleteTeamfightTracking(gameTime);
        return teamfight != null
            ? new Result(true, Entry: teamfight)
            : new Result(false, "No teamfight is currently being tracked");
    }

    private Result WithGameTime(Action<float> apply)
    {
        if (!TryGetIngameState(out _, out float gameTime))
        {
            return new Result(false, "Game not running");
        }

        // The action runs only when a game is running, and it receives the current game time.
        apply(gameTime);
        return new Result(true);
    }

    private bool TryGetIngameState(out IngameState state, out float gameTime)
    {
        // Succeeds only when the controller's state is an IngameState. The game time falls back to
        // 0 when CurrentGameInfo or its Value is null, so a running game can report time 0.
        if (_gameController.TryGetState(out var raw) && raw is IngameState observed)
        {
            state = observed;
            gameTime = raw.CurrentGameInfo?.Value?.GameTime ?? 0f;
            return true;
        }

        // On failure state is null despite its non-nullable type; callers must check the return
        // value before touching it.
        state = null!;
        gameTime = 0f;
        return false;
    }

    /// <summary>
    /// Reached for any CommandType not listed in the dispatch switch.
    /// </summary>
    private Result Drop(CasterCommandDto cmd)
    {
        _logger.LogWarning(
            "[CasterExec] Dropping unknown command type '{CommandType}' from {Sender}",
            cmd.CommandType, cmd.SenderName);
        return new Result(false, $"Unknown command type '{cmd.CommandType}'");
    }

    // ------------------------------------------------------------------
    // Static helpers
    // ------------------------------------------------------------------

    /// <summary>Command types that already emit their own caster telemetry beacon at the bus.</summary>
    public static bool IsTrackedAtBus(string commandType) =>
        commandType is "toggle-overlay" or "postgame-show" or "page-switch";

    /// <summary>
    /// Re-verifies a remote caster's command against the remote-visibility config
    /// resolved for that remote's access key. Toggle-overlay and page-switch commands
    /// are rejected when their page is hidden from remote casters.
    /// </summary>
    internal static Result? CheckRemoteVisibility(CasterCommandDto cmd, CastermodeConfig config)
    {
        // Visibility settings are resolved per access key, so different remote casters can see
        // different tool sets.
        var visibility = config.ResolveRemoteVisibility(cmd.AccessKey);

        switch (cmd.CommandType)
        {
            case "champion-detail-pin":
                if (!visibility.ShowRoster)
                {
                    return new Result(false, "Champion detail is hidden for remote casters");
                }
                break;
            case "damage-select-latest":
            case "damage-deselect":
            case "objective-select-latest":
            case "objective-deselect":
                if (!visibility.ShowEventFeed)
                {
                    return new Result(false, "The event feed is hidden for remote casters");
                }
                break;
            case "teamfight-start":
            case "teamfight-select-latest":
            case "teamfight-deselect":
            case "teamfight-stop":
                if (!visibility.ShowTeamfightTools)
                {
                    return new Result(false, "Teamfight tools are hidden for remote casters");
                }
                break;
            case "postgame-show":
                if (!visibility.ShowPostgame)
                {
                    return new Result(false, "Postgame views are hidden for remote casters");
                }
                break;
            case "toggle-overlay":
                // Only a known button on a hidden page is rejected here; unknown buttons pass and
                // fail later in ToggleOverlay.
                if (!string.IsNullOrWhiteSpace(cmd.ButtonId)
                    && config.IngameOverlayConfigsById.TryGetValue(cmd.ButtonId, out var overlayConfig)
                    && IsPageHiddenFromRemote(config, overlayConfig.PageId))
                {
                    return new Result(false, $"Button '{cmd.ButtonId}' is on a page hidden for remote casters");
                }
                break;
            case "page-switch":
                // Uses the same PageId-then-button fallback as PageSwitch. An empty result passes
                // here and later fails as "No target page".
                var pageId = cmd.PageId;
                if (string.IsNullOrWhiteSpace(pageId)
                    && !string.IsNullOrWhiteSpace(cmd.ButtonId)
                    && config.IngameOverlayConfigsById.TryGetValue(cmd.ButtonId, out var pageButton)
                    && pageButton.ActionType == "page-switch")
                {
                    pageId = pageButton.TargetPageId ?? "";
                }

                if (!string.IsNullOrWhiteSpace(pageId) && IsPageHiddenFromRemote(config, pageId))
                {
                    return new Result(false, $"Page '{pageId}' is hidden for remote casters");
                }
                break;
        }

        // Types without a case here, such as deactivate-all, are never restricted by remote
        // visibility.
        return null;
    }

    /// <summary>True when a page exists in config and is explicitly hidden from remote casters.</summary>
    private static bool IsPageHiddenFromRemote(CastermodeConfig config, string pageId) =>
        (config.IngamePages ?? new List<CastermodeConfig.CasterPageConfig>())
            .Any(page => page.PageId == pageId && !page.VisibleToRemote);

    /// <summary>Pure toggle decision for postgame views; unit-testable without a game.</summary>
    internal static PostgameAction ResolvePostgameAction(
        bool show, string componentName, string? activeComponentName)
    {
        // Showing always wins, even when the same view is already active.
        if (show)
        {
            return PostgameAction.Show;
        }

        // Example: active "A" and requested "B" gives AlreadyHidden; active "A" and requested "A"
        // gives Hide; no active view gives AlreadyHidden.
        return string.IsNullOrEmpty(activeComponentName)
               || !string.Equals(activeComponentName, componentName, StringComparison.Ordinal)
            ? PostgameAction.AlreadyHidden
            : PostgameAction.Hide;
    }

    /// <summary>
    /// Re-check a command against the provider's *current* feature set.
    /// Returns null to admit the command; non-null carries a 401 denial.
    /// </summary>
    internal static Result? CheckFeatureGate(CasterCommandDto cmd, CastermodeConfig config, IFeatureProvider featureProvider)
    {
        // Types without a case, including the deselects, teamfight-stop, page-switch and
        // deactivate-all, are admitted without a feature check.
        switch (cmd.CommandType)
        {
            case "toggle-overlay":
                // Only the gained direction needs a live check; hiding is always safe.
                if (!cmd.Show || !config.IngameOverlayConfigsById.TryGetValue(cmd.ButtonId, out var btn) || btn.ActionType == "page-switch")
                {
                    // Unknown buttons and page-switch buttons are admitted here; ToggleOverlay
                    // rejects them with a clearer message.
                    return null;
                }
                return Reject(CasterFeatureGate.GetRequiredFeature(btn), btn.OverlayName, featureProvider);

            case "postgame-show":
                // Hide requests and unknown postgame ids are admitted; a show uses the view's own
                // MinFeature as its requirement.
                if (!cmd.Show || !config.PostgameOverlayConfigsById.TryGetValue(cmd.PostgameId, out var pg))
                {
                    return null;
                }
                return Reject(pg.MinFeature, pg.ComponentName, featureProvider);

            case "champion-detail-pin":
                return Reject(CasterFeatureGate.GetRequiredFeature("ChampionDetail"), "ChampionDetail", featureProvider);

            case "damage-select-latest":
                return Reject(CasterFeatureGate.GetRequiredFeature("LatestDamageRecap"), "LatestDamageRecap", featureProvider);

            case "objective-select-latest":
                // The overlay name follows cmd.Dps, matching the view SelectLatest opens for
                // objectives.
                var objectiveOverlay = cmd.Dps ? "LatestObjectiveDps" : "LatestObjectiveInfo";
                return Reject(CasterFeatureGate.GetRequiredFeature(objectiveOverlay), objectiveOverlay, featureProvider);

            case "teamfight-select-latest":
            // Starting a teamfight is gated by the same feature as showing the latest teamfight.
            case "teamfight-start":
                return Reject(CasterFeatureGate.GetRequiredFeature("LatestTeamfight"), "LatestTeamfight", featureProvider);

            default:
                return null;
        }
    }

    /// <summary>
    /// Returns null when the feature is allowed; otherwise a failed Result with ErrorCode 401 that
    /// names the target and the required feature.
    /// </summary>
    private static Result? Reject(NordeTecIPC.LeagueBroadcast.Commands.Feature? requiredFeature, string target, IFeatureProvider featureProvider)
    {
        return CasterFeatureGate.IsAllowed(featureProvider, requiredFeature)
            ? null
            : new Result(false, $"'{target}' requires the {requiredFeature} feature", ErrorCode: CasterCommandExecutor.UnauthorizedErrorCode);
    }

    /// <summary>
    /// A null entry yields an empty string; otherwise the entry is written as JSON with web
    /// defaults, such as camelCase property names.
    /// </summary>
    public static string SerializeEntry(DamageEventHistoryEntry? entry)
    {
        return entry is null ? "" : JsonSerializer.Serialize(entry, EntryJsonOptions);
    }

    /// <summary>
    /// One shared options instance is reused for every serialization.
    /// </summary>
    private static readonly JsonSerializerOptions EntryJsonOptions = new(JsonSerializerDefaults.Web);

    /// <summary>
    /// A negative value means no explicit mode and becomes null; any other value is cast directly,
    /// for example 2 becomes (ObjectiveRecapDisplayMode)2.
    /// </summary>
    private static ObjectiveRecapDisplayMode? ToDisplayMode(int displayMode) =>
        displayMode >= 0 ? (ObjectiveRecapDisplayMode)displayMode : (ObjectiveRecapDisplayMode?)null;

    // ------------------------------------------------------------------
    // Result
    // ------------------------------------------------------------------

    public record Result(bool Ok, string Error = "", DamageEventHistoryEntry? Entry = null, int ErrorCode = 0);
}
