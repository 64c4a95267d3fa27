using MiviDex.Common.Style;
using MiviDex.Common.Style.Serialization;
using MiviDex.Common.Style.Set;
using MiviDex.GameLib.Ingame.Style.DamageGraph;
using MiviDex.Web.Config;
using MiviDex.Web.Config.Style.Ingame.GameInfo;
using MiviDex.Web.Config.Style.Ingame.IngameTypes;
using MiviDex.Web.Services;

namespace MiviDex.Tests.Assets;

/// <summary>
/// DefaultStyleService at host start on the tests' temporary data folder.
/// </summary>
public class DefaultStyleTests
{
    [Fact]
    public async Task Start_writes_the_default_sets_and_propagates_a_new_variant_once()
    {
        var variants = new StyleVariantManager(new StyleJsonSerializer());
        var sets = new StyleSetManager(variants);
        var activeSet = new ActiveSet();
        var migration = new StyleMigrationConfig();
        var service = new DefaultStyleService(sets, variants, activeSet, migration);

        // The first start writes the default sets and makes them active per phase.
        await service.StartAsync(CancellationToken.None);

        Assert.Equal("DefaultIngame", activeSet.ActiveSets[SetPhaseType.InGame]);
        Assert.Equal("BottomRow", activeSet.ActiveSets[SetPhaseType.PreGame]);
        var ingame = sets.GetStyleSet(SetPhaseType.InGame, "DefaultIngame", StyleSetLoadingMode.OnLoadRaw)!;
        Assert.Contains("DefaultIngame", sets.GetPhaseSets(SetPhaseType.InGame).Preset!);
        Assert.IsType<GameInfoRotation>(ingame.Style!["GameInfoRotation"]);
        Assert.IsType<GameInfoRotationV2>(ingame.Style!["GameInfoRotationV2"]);
        Assert.IsType<ScoreboardDamageGraphStyle>(ingame.Style!["ScoreboardDamageGraphStyle"]);
        // The default rotation turns a page every 15 seconds.
        Assert.Equal(15, ((GameInfoRotationV2)ingame.Style!["GameInfoRotationV2"]).SecondsPerPage);

        // A custom set made before SkinDisplayStyle was known gets it on the next start, and a user
        // who then removes it does not get it back.
        var custom = new StyleSet(sets, SetPhaseType.InGame);
        custom.AddVariantEntry<KillFeedV2>("Default", makeActive: true);
        sets.CreateStyleSet(SetPhaseType.InGame, "Mine", custom);
        // Dropping SkinDisplay from the record makes the next start treat it as a variant not yet
        // propagated.
        migration.PropagatedVariants.Remove("SkinDisplay");

        await new DefaultStyleService(sets, variants, activeSet, migration).StartAsync(CancellationToken.None);
        Assert.True(sets.GetStyleSet(SetPhaseType.InGame, "Mine")!.ContainsVariantType<SkinDisplayStyle>());

        var mine = sets.GetStyleSet(SetPhaseType.InGame, "Mine")!;
        mine.RemoveVariantEntry("SkinDisplay");
        sets.SaveStyleSet(mine, false);
        // The shared migration config now records SkinDisplay as propagated, so the user's removal
        // is kept.
        await new DefaultStyleService(sets, variants, activeSet, migration).StartAsync(CancellationToken.None);
        Assert.False(sets.GetStyleSet(SetPhaseType.InGame, "Mine")!.ContainsVariantType<SkinDisplayStyle>());
    }
}
