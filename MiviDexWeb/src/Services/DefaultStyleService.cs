/*
 * At host startup, this makes sure that default style sets and their "Default" variants exist for
 * the in-game, pre-game and post-game phases. It creates whatever is missing and saves each set as
 * a preset. Each phase builder loads a named set or builds a new one, passes every variant
 * instance through TryCreateDefaultVariantAndSaveToSet, and then saves the set. For two in-game
 * types, TryPropagateVariantToAllSets also adds a Default entry to the other sets of that phase.
 * It records finished type identifiers in the migration config, so later starts skip them. A
 * phase's active set is pointed at a default set only when that set is newly built here.
 */
using System.Reflection;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Exceptions;
using MiviDex.Common.Style.Set;
using MiviDex.GameLib.Ingame.Style.DamageGraph;
using MiviDex.Web.Config;
using MiviDex.Web.Config.Style.Ingame;
using MiviDex.Web.Config.Style.Ingame.GameInfo;
using MiviDex.Web.Config.Style.Ingame.Tab;
using MiviDex.Web.Config.Style.Ingame.Twitch;
using MiviDex.Web.Config.Style.Ingame.IngameTypes;
using MiviDex.Web.Config.Style.Postgame.PostgameTypes;
using MiviDex.Web.Config.Style.Pregame;
using Microsoft.Extensions.Hosting;

namespace MiviDex.Web.Services;

/// <summary>
/// All work runs synchronously inside StartAsync, which returns an already completed task.
/// </summary>
public class DefaultStyleService : IHostedService
{
    private readonly StyleVariantManager _styleVariantManager;
    private readonly StyleSetManager _styleSetManager;
    /// <summary>
    /// Maps each phase to the name of its active set. It is written only when a default set had to
    /// be built from scratch, so an existing user choice is kept.
    /// </summary>
    private readonly ActiveSet _activeSet;
    /// <summary>
    /// Holds PropagatedVariants, the type identifiers that have already been propagated.
    /// TryPropagateVariantToAllSets both reads and extends it, then saves it.
    /// </summary>
    private readonly StyleMigrationConfig _styleMigrationConfig;

    public DefaultStyleService(
        StyleSetManager styleSetManager, StyleVariantManager styleVariantManager,
        ActiveSet activeSet, StyleMigrationConfig styleMigrationConfig)
    {
        _styleVariantManager = styleVariantManager;
        _styleSetManager = styleSetManager;
        _activeSet = activeSet;
        _styleMigrationConfig = styleMigrationConfig;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Each builder loads, fills and saves only its own phase's sets.
        CreateDefaultIngameStyle();
        CreateDefaultPregameStyle();
        CreateDefaultPostgameStyle();

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;

    /// <summary>
    /// Tries to create a default variant and save it to a specified style set.
    /// Returns true if the variant was successfully created and added, false if it already exists.
    /// </summary>
    /// <typeparam name="T">Variant Type</typeparam>
    /// <param name="styleSet">Set to save to</param>
    /// <param name="instance">Variant instance</param>
    private bool TryCreateDefaultVariantAndSaveToSet<T>(StyleSet styleSet, T instance) where T : IStyleVariant
    {
        // Skips only when both checks hold. If the set already lists T but the "Default" variant
        // is missing from the variant manager, the variant is recreated. The add below then throws
        // a duplicate exception, which is swallowed, and the method still returns true.
        if (styleSet.ContainsVariantType<T>() && _styleVariantManager.VariantExists<T>("Default"))
        {
            return false;
        }

        // Runs before the entry is attempted, so a missing variant is restored even when the set
        // already lists the type.
        _styleVariantManager.CreateStyleVariant(instance, "Default");

        try
        {
            // makeActive marks the Default entry as the active one for T. The set is not saved
            // here; every caller saves it afterwards.
            styleSet.AddVariantEntry<T>("Default", makeActive: true);
        }
        catch(StyleSetDuplicateVariantException)
        {
            // Ignore, variant set already had entry of the same type
        }

        return true;
    }

    /// <summary>
    /// For newly introduced variants, adds a default entry to every other set in the same phase
    /// </summary>
    /// <typeparam name="T">The variant type</typeparam>
    private void TryPropagateVariantToAllSets<T>(StyleSet defaultSet, T instance) where T : IStyleVariant
    {
        // Always ensure the default set has it
        TryCreateDefaultVariantAndSaveToSet(defaultSet, instance);
        
        // This is null when T carries no StyleVariantAttribute.
        string? typeId = typeof(T).GetCustomAttribute<StyleVariantAttribute>()?.TypeIdentifier;
        // Types without an identifier never spread to other sets and are never recorded. Recorded
        // types are skipped, so a set whose entry was later removed does not get it back.
        if (typeId is null || _styleMigrationConfig.PropagatedVariants.Contains(typeId))
            return;

        // Returns the custom and preset set names for the phase, and either list may be null.
        var allSetNames = _styleSetManager.GetPhaseSets(defaultSet.Phase);

        // Build a flat list of all set names with their preset flag
        var setsInPhase = (allSetNames.Custom ?? [])
            .Select(n => (n, false))
            .Concat((allSetNames.Preset ?? []).Select(n => (n, true)));

        // Custom sets come first, then presets. The flag is passed to SaveStyleSet so each set is
        // saved back under the same category it was listed in.
        foreach (var (name, isPreset) in setsInPhase)
        {
            // The default set was already handled above, and its caller saves it.
            if (name == defaultSet.Name)
                continue;

            // The lookup uses the same phase as the default set.
            var set = _styleSetManager.GetStyleSet(defaultSet.Phase, name);
            // Sets that fail to load or already contain T are neither changed nor saved.
            if (set is null || set.ContainsVariantType<T>())
                continue;

            try
            {
                // Only the entry is added here. The Default variant it names was ensured by the
                // call at the top of this method.
                set.AddVariantEntry<T>("Default", makeActive: true);
                _styleSetManager.SaveStyleSet(set, isPreset);
            }
            catch (StyleSetDuplicateVariantException) { }
        }

        // Recorded only after the loop finishes. Any exception other than a duplicate leaves the
        // identifier unrecorded, so propagation runs again on the next start.
        _styleMigrationConfig.PropagatedVariants.Add(typeId);
        ConfigUtils.SaveConfig(_styleMigrationConfig);
    }

    private void CreateDefaultPostgameStyle()
    {
        // The post-game phase uses one fixed default set named "DefaultPostgame".
        var styleSet = _styleSetManager.GetStyleSet(SetPhaseType.PostGame, "DefaultPostgame");
        if (styleSet is null)
        {
            styleSet = new StyleSet(_styleSetManager, SetPhaseType.PostGame, "DefaultPostgame");
            // Only a freshly built set becomes the active post-game set.
            _activeSet.ActiveSets[SetPhaseType.PostGame] = "DefaultPostgame";
        }

        TryCreateDefaultVariantAndSaveToSet(styleSet, new ChampionStats());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new GameAnalysis());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new MatchupTable());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new MatchupOverview());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new FearlessDraftStyle());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new FearlessTree());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new CombinedViewStyle());
        
        // The V2 variants go into the same set alongside the older types. Each type gets its own
        // Default entry.
        TryCreateDefaultVariantAndSaveToSet(styleSet, new PlayerAnalysisV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new GameAnalysisV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new MatchupTableV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new MatchupOverviewV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new PostgameFearlessDraftV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new FearlessTreeV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new SeasonLeaderboardV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new SeasonSpotlightV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new PostGameTransitionV2());

        // The set is saved on every start, even when no variant or entry was added.
        _styleSetManager.SaveStyleSet(styleSet, true); // Save as preset for client
    }

    private void CreateDefaultIngameStyle()
    {
        // The in-game phase uses a fixed set named "DefaultIngame" and follows the same
        // load-or-build pattern as post-game.
        var styleSet = _styleSetManager.GetStyleSet(SetPhaseType.InGame, "DefaultIngame");
        if (styleSet is null)
        {
            styleSet = new StyleSet(_styleSetManager, SetPhaseType.InGame, "DefaultIngame");
            // The active in-game set changes only when "DefaultIngame" did not exist yet.
            _activeSet.ActiveSets[SetPhaseType.InGame] = "DefaultIngame";
        }

        TryCreateDefaultVariantAndSaveToSet(styleSet, new GlobalScoreboard());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new SpawnTimerStyle());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new InhibitorTimer());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new InhibitorTimerSingle());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new InhibitorTimerDual());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new TabsStyle());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new PlayerScoreboard());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new AnnouncerUniversalStyle());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new RuneDisplayStyle());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new TeamFightDamageStyle());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new LevelXpTrackerStyle());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new KillFeed());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new ScoreboardDamageGraphStyle());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new GoldGraph());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new LFrameRotation());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new GameInfoRotation());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new TwitchPoll());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new TwitchPrediction());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new TwitchChatVote());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new DamageCompositionStyle());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new DamageFlow());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new DamageRecapStyle());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new DamageSplitStyle());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new GoldEfficiencyStyle());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new ObjectiveDamagePerTeamStyle());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new ObjectiveRecapStyle());
        
        // New default entries for variants added later
        TryPropagateVariantToAllSets(styleSet, new SkinDisplayStyle());
        // Like the call above, this first fills the default set and then, once per type
        // identifier, adds a Default entry to every other in-game set.
        TryPropagateVariantToAllSets(styleSet, new SmiteReactionStyle());
        
        // The remaining types are added only to the default set and are not propagated.
        TryCreateDefaultVariantAndSaveToSet(styleSet, new KillParticipationStyle());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new TeamfightTimelineStyle());
        
        // The V2 types each get their own Default entries in the same set.
        TryCreateDefaultVariantAndSaveToSet(styleSet, new GlobalScoreboardV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new SpawnTimerStyleV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new InhibitorTimerStyleV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new ChampionTabsV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new PlayerScoreboardV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new AnnouncerV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new RuneDisplayStyleV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new TeamFightDamageV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new LevelXpTrackerV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new KillFeedV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new ScoreboardDamageGraphV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new GoldGraphV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new LFrameV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new GameInfoRotationV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new TwitchPollV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new TwitchPredictionV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new TwitchChatVoteV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new DamageCompositionV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new DamageSplitV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new DamageFlowV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new DamageRecapV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new GoldEfficiencyV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new ObjectiveDamagePerTeamV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new ObjectiveRecapV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new SkinDisplayStyleV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new SmiteReactionV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new KillParticipationV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new TeamfightTimelineV2());

        // The other in-game sets touched by propagation were already saved inside
        // TryPropagateVariantToAllSets.
        _styleSetManager.SaveStyleSet(styleSet, true); // Save as preset for client
    }

    private void CreateDefaultPregameStyle()
    {
        // The pre-game phase keeps two sets. ChampionSelectEU is filled and saved but is never
        // made active here.
        var styleSet = _styleSetManager.GetStyleSet(SetPhaseType.PreGame, "ChampionSelectEU");
        if (styleSet is null)
        {
            styleSet = new StyleSet(_styleSetManager, SetPhaseType.PreGame, "ChampionSelectEU");
        }

        TryCreateDefaultVariantAndSaveToSet(styleSet, new ChampionSelectEUStyle());
        // FearLessByGame is also added to BottomRow below. Each set gets its own entry for it.
        TryCreateDefaultVariantAndSaveToSet(styleSet, new FearLessByGame());

        TryCreateDefaultVariantAndSaveToSet(styleSet, new ChampionSelectEUV2());
        TryCreateDefaultVariantAndSaveToSet(styleSet, new FearlessBanV2());

        StyleSet? bottomRowSet = _styleSetManager.GetStyleSet(SetPhaseType.PreGame, "BottomRow");
        if (bottomRowSet is null)
        {
            bottomRowSet = new StyleSet(_styleSetManager, SetPhaseType.PreGame, "BottomRow");
            // Only BottomRow can become the active pre-game set, and only when it is newly built.
            _activeSet.ActiveSets[SetPhaseType.PreGame] = "BottomRow";
        }

        TryCreateDefaultVariantAndSaveToSet(bottomRowSet, new BottomRowPickBanStyle());
        // If BottomRow lacks this entry while the variant already exists, the check fails.
        // CreateStyleVariant is then called again with a fresh instance before the entry is added.
        TryCreateDefaultVariantAndSaveToSet(bottomRowSet, new FearLessByGame());

        TryCreateDefaultVariantAndSaveToSet(bottomRowSet, new BottomRowV2());
        // FearlessBanV2 follows the same shared-type path as FearLessByGame.
        TryCreateDefaultVariantAndSaveToSet(bottomRowSet, new FearlessBanV2());

        // Both sets are saved only after both have been filled, and both are saved as presets.
        _styleSetManager.SaveStyleSet(styleSet, true); // Save as preset for client
        _styleSetManager.SaveStyleSet(bottomRowSet, true);
    }
}
