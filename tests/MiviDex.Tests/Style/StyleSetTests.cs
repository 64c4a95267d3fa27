using Microsoft.Extensions.Logging.Abstractions;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Export;
using MiviDex.Common.Style.Serialization;
using MiviDex.Common.Style.Set;
using MiviDex.Tests.Config;
using MiviDex.Web.Config.Style.Ingame.IngameTypes;
using MiviDex.Web.Services.StyleMigration;

namespace MiviDex.Tests.Style;

/// <summary>
/// Style sets on the tests' temporary data folder, through the services the host registers.
/// </summary>
public class StyleSetTests
{
    private readonly StyleVariantManager _variants = new(new StyleJsonSerializer());
    private readonly StyleSetManager _sets;
    private readonly StylePackageService _packages;

    public StyleSetTests()
    {
        // The sets share the variant manager, so variants created by these tests are visible to
        // the sets.
        _sets = new StyleSetManager(_variants);
        _packages = new StylePackageService(_sets, _variants, new StyleExportOptions());
    }

    /// <summary>
    /// Writes the variant first, then adds an active entry for it and stores the set under setName.
    /// </summary>
    private StyleSet CreateSetWithKillFeed(string setName, string variantName, string width)
    {
        var variant = new KillFeedV2();
        variant.Container.Sizing.Width = width;
        _variants.CreateStyleVariant(variant, variantName);
        var styleSet = new StyleSet(_sets, SetPhaseType.InGame);
        styleSet.AddVariantEntry<KillFeedV2>(variantName, makeActive: true);
        return _sets.CreateStyleSet(SetPhaseType.InGame, setName, styleSet);
    }

    [Fact]
    public async Task Exported_set_imports_again_under_a_new_name()
    {
        // The width is a value that must survive both export and import.
        CreateSetWithKillFeed("Exported", "ExportedFeed", "17vw");
        var export = await _packages.ExportStyleSetAsync(SetPhaseType.InGame, "Exported",
            new StyleExportOptions { IncludeAssets = true, TargetDirectory = Path.Combine(TestDataFolder.Path, "export") });
        Assert.True(export.Success, export.ErrorMessage);
        Assert.Equal(1, export.VariantsExported);

        // Both the set name and the variant name already exist, so importing unchanged is a
        // conflict.
        var conflict = await _packages.ImportStylePackageAsync(export.ExportPath!, new StyleImportOptions());
        Assert.Equal(StyleImportErrorKind.Conflict, conflict.ErrorKind);

        // With the variant deleted and the set renamed on import, neither name collides; the
        // variant comes back under its original name.
        Assert.True(_variants.DeleteStyleVariant("KillFeedV2", "ExportedFeed"));
        var imported = await _packages.ImportStylePackageAsync(export.ExportPath!, new StyleImportOptions { RenameStyleSetTo = "Imported" });
        Assert.True(imported.Success, imported.ErrorMessage);

        var styleSet = _sets.GetStyleSet(SetPhaseType.Ingame, "Imported", StyleSetLoadingMode.OnLoadRaw)!;
        Assert.Equal("ExportedFeed", styleSet["KillFeedV2"].Variant);
        Assert.True(styleSet["KillFeedV2"].IsActive);
        Assert.Equal("17vw", ((KillFeedV2)styleSet.Style!["KillFeedV2"]).Container.Sizing.Width);
        Assert.Contains("Imported", _sets.GetPhaseSets(SetPhaseType.InGame).Custom!);
    }

    [Fact]
    public async Task File_that_is_no_package_is_rejected_as_invalid()
    {
        // The file has the package extension but holds plain text, so the rejection has to come
        // from its content.
        var path = Path.Combine(TestDataFolder.Path, "not-a-package.lbstyle");
        // The data folder may not exist yet in a fresh run.
        Directory.CreateDirectory(TestDataFolder.Path);
        await File.WriteAllTextAsync(path, "plain text");

        var result = await _packages.ImportStylePackageAsync(path, new StyleImportOptions());

        Assert.Equal(StyleImportErrorKind.InvalidPackage, result.ErrorKind);
    }

    [Fact]
    public void Set_names_are_checked_on_create_update_and_delete()
    {
        CreateSetWithKillFeed("Taken", "TakenFeed", "10vw");

        // "taken" clashes with "Taken", so set names are compared ignoring case.
        Assert.Throws<ArgumentException>(() => _sets.CreateStyleSet(SetPhaseType.InGame, "taken", new StyleSet()));
        Assert.Throws<ArgumentException>(() => _sets.CreateStyleSet(SetPhaseType.InGame, "a/b", new StyleSet()));
        Assert.Throws<KeyNotFoundException>(() => _sets.UpdateStyleSet(SetPhaseType.InGame, "Unknown", new StyleSet()));
        Assert.Throws<KeyNotFoundException>(() => _sets.DeleteStyleSet(SetPhaseType.InGame, "Unknown"));

        // Updating with a different Name renames the set; the old name no longer resolves.
        var renamed = _sets.UpdateStyleSet(SetPhaseType.InGame, "Taken", new StyleSet { Name = "Renamed" });
        Assert.Equal("Renamed", renamed.Name);
        Assert.Null(_sets.GetStyleSet(SetPhaseType.InGame, "Taken"));
        Assert.True(_sets.DeleteStyleSet(SetPhaseType.InGame, "Renamed"));
        Assert.Null(_sets.GetStyleSet(SetPhaseType.InGame, "Renamed"));
    }

    /// <summary>
    /// A set holding only the v1 kill feed gets the v2 kill feed under the same variant name, as
    /// the host's provisioning does at start.
    /// </summary>
    [Fact]
    public void Provisioning_adds_the_v2_entry_for_a_v1_entry()
    {
        // Only a set entry for the v1 kill feed is added; no v1 variant is written.
        var legacy = new StyleSet(_sets, SetPhaseType.InGame);
        legacy.AddVariantEntry<KillFeed>("Legacy", makeActive: true);
        _sets.CreateStyleSet(SetPhaseType.InGame, "LegacySet", legacy);
        var registry = new StyleEditorV2Registry(_variants);
        var service = new StyleV2ProvisioningService(registry, new StyleV2ProvisioningEngine(), _sets, _variants,
            NullLogger<StyleV2ProvisioningService>.Instance);

        Assert.True(service.ProvisionStyleSet(SetPhaseType.InGame, "LegacySet"));

        var styleSet = _sets.GetStyleSet(SetPhaseType.InGame, "LegacySet")!;
        Assert.Equal("Legacy", styleSet["KillFeedV2"].Variant);
        Assert.Equal("Kill Feed", styleSet["KillFeedV2"].DisplayName);
        Assert.True(styleSet.ContainsKey("KillFeed"));
        Assert.True(_variants.VariantExists<KillFeedV2>("Legacy"));
        // A second run finds the v2 entry present and reports that nothing changed.
        Assert.False(service.ProvisionStyleSet(SetPhaseType.InGame, "LegacySet"));
    }

    [Fact]
    public void Active_set_change_is_kept_in_its_file()
    {
        var activeSet = ConfigUtils.LoadConfig<ActiveSet>();

        activeSet.ActiveSets[SetPhaseType.PostGame] = "Finals";

        // No save is called, so this passes only if assigning into ActiveSets writes the file.
        Assert.Equal("Finals", ConfigUtils.LoadConfig<ActiveSet>().ActiveSets[SetPhaseType.PostGame]);
    }
}
