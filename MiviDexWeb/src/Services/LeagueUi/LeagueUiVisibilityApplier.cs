/*
 * Works out which in-game League HUD elements to hide and pushes that snapshot to the replay
 * renderer. Resolve turns the element catalog into per-element states from feature gates, active
 * style entries and each element's configured mode. ResolveVisibility maps those states to render
 * properties, and ApplyCurrentModeAsync sends the result under a lock. TryGetActiveIngameSet and
 * MatchActiveStyleIdentifier look up the in-game style set and which listed identifiers in it are
 * active.
 */
using MiviDex.Common.Runtime;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Set;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Replay.Data;
using MiviDex.Web.Config;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.LeagueUi;

public sealed partial class LeagueUiVisibilityApplier(
    ILogger<LeagueUiVisibilityApplier> logger,
    LeagueUiConfig config,
    ActiveSet activeSet,
    StyleSetManager setManager,
    IReplayRenderEndpoint replayRenderEndpoint,
    IngameConfigFile ingameConfig,
    Farsight.Auth.IFeatureProvider featureProvider,
    BroadcastRuntimeContext runtimeContext)
{
    /// <summary>
    /// One permit, so concurrent applies run one at a time and each visibility snapshot is sent
    /// whole.
    /// </summary>
    private readonly SemaphoreSlim _applyLock = new(1, 1);

    public static IReadOnlyList<LeagueUiElementState> Resolve(
        StyleSet styleSet,
        LeagueUiConfig config,
        bool autoInit,
        Func<NordeTecIPC.LeagueBroadcast.Commands.Feature, bool> hasFeature)
    {
        var states = new List<LeagueUiElementState>(LeagueUiElementCatalog.Elements.Count);
        foreach (var element in LeagueUiElementCatalog.Elements)
        {
            // A feature-gated element never matches a style, even when HideOnAutoInit and autoInit
            // are both true, so in automatic mode it stays visible.
            var isFeatureGated = element.RequiredFeature is { } requiredFeature && !hasFeature(requiredFeature);
            var matchedIdentifier = isFeatureGated ? null : MatchActiveStyleIdentifier(styleSet, element);
            // Example: no active identifier, HideOnAutoInit true, autoInit true gives matchesStyle
            // true; with autoInit false it is false.
            var matchesStyle = !isFeatureGated && (matchedIdentifier is not null || element.HideOnAutoInit && autoInit);
            var mode = config.GetMode(element.Key);
            // Hide and Show are explicit overrides; every other mode falls back to matchesStyle.
            var hidden = mode switch
            {
                LeagueUiElementMode.Hide => true,
                LeagueUiElementMode.Show => false,
                _ => matchesStyle
            };
            states.Add(new LeagueUiElementState(element.Key, mode, hidden, matchesStyle, matchedIdentifier, isFeatureGated));
        }

        return states;
    }

    public async Task<bool> ApplyCurrentModeAsync(CancellationToken cancellationToken = default)
    {
        // If the wait is cancelled it throws before the try, so Release is never called for a
        // permit that was not taken.
        await _applyLock.WaitAsync(cancellationToken);
        try
        {
            var mode = runtimeContext.Mode;
            // Authoring mode bypasses the AutoHideEnabled switch; the disabled case returns true
            // because nothing needed sending.
            if (mode != BroadcastRuntimeMode.Authoring && !config.AutoHideEnabled)
            {
                logger.LogDebug("League UI hiding is disabled; leaving the in-game HUD untouched.");
                return true;
            }

            // Authoring passes no states, since ResolveVisibility ignores them in that mode.
            var states = mode == BroadcastRuntimeMode.Authoring
                ? []
                : Resolve();
            var visibility = ResolveVisibility(mode, states);
            var applied = await replayRenderEndpoint.SetInterfaceVisibilityAsync(visibility, cancellationToken);
            if (!applied)
            {
                logger.LogWarning("Could not apply the League UI visibility snapshot for mode {Mode}", mode);
                return false;
            }

            foreach (var element in LeagueUiElementCatalog.Elements)
            {
                logger.LogDebug("League UI {Property} -> {Visibility} ({Mode})", element.RenderProperty,
                    visibility[element.RenderProperty] ? "visible" : "hidden", mode);
            }

            return true;
        }
        finally
        {
            _applyLock.Release();
        }
    }

    internal static IReadOnlyDictionary<string, bool> ResolveVisibility(
        BroadcastRuntimeMode mode,
        IReadOnlyList<LeagueUiElementState> states)
    {
        // Outside authoring, states must hold exactly one entry per catalog key: a duplicate key
        // makes ToDictionary throw, and a missing one makes the byKey lookup throw.
        var byKey = mode == BroadcastRuntimeMode.Authoring
            ? new Dictionary<string, LeagueUiElementState>()
            : states.ToDictionary(state => state.Key, StringComparer.OrdinalIgnoreCase);
        return LeagueUiElementCatalog.Elements.ToDictionary(
            element => element.RenderProperty,
            element => mode == BroadcastRuntimeMode.Authoring ? IsVisibleInAuthoring(element.Key) : !byKey[element.Key].Hidden,
            StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Keys compare case-insensitively, so "Minimap" also counts as visible.
    /// </summary>
    internal static bool IsVisibleInAuthoring(string key)
    {
        // Deliberately narrow: only the minimap is shown while authoring.
        return key.Equals("minimap", StringComparison.OrdinalIgnoreCase);
    }

    private StyleSet? TryGetActiveIngameSet()
    {
        // A missing or empty in-game set name yields null, and MatchActiveStyleIdentifier then
        // matches nothing.
        if (!activeSet.ActiveSets.TryGetValue(SetPhaseType.Ingame, out var styleSetName)
            || string.IsNullOrEmpty(styleSetName))
        {
            logger.LogWarning("No in-game active style set found; automatic League UI rules cannot resolve.");
            return null;
        }

        var styleSet = setManager.GetStyleSet(SetPhaseType.Ingame, styleSetName);
        if (styleSet is null)
        {
            logger.LogWarning("Could not load in-game active style set {StyleSetName}", styleSetName);
        }

        return styleSet;
    }

    private static string? MatchActiveStyleIdentifier(StyleSet? styleSet, LeagueUiElement element)
    {
        if (styleSet is null)
        {
            return null;
        }

        // Identifiers are tried in catalog order; the first one whose entry exists and is active
        // is returned.
        foreach (var identifier in element.StyleIdentifiers)
        {
            if (styleSet.TryGetValue(identifier, out var entry) && entry.IsActive)
            {
                return identifier;
            }
        }

        return null;
    }
}
