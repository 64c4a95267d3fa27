/*
 * Startup job that finds each phase with release-ready descriptors, loads that phase's existing
 * custom style sets, and asks the provisioning engine to add defaults to each set for each of that
 * phase's descriptors. The engine checks for and saves style variants only through the two
 * callbacks it is given. A set is decorated and saved only if at least one descriptor returned
 * Provisioned. Engine errors for one descriptor are logged and the loop moves on to the next one.
 */
using MiviDex.Common.Style;
using MiviDex.Common.Style.Set;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.StyleMigration;

// Runs once at startup and fills StyleV2 defaults for every release-ready identifier
// in the existing custom style sets.
public sealed class StyleV2ProvisioningService : IHostedService
{
    private readonly StyleEditorV2Registry registry;
    private readonly StyleV2ProvisioningEngine engine;
    private readonly StyleSetManager styleSetManager;
    private readonly StyleVariantManager styleVariantManager;
    private readonly ILogger<StyleV2ProvisioningService> logger;

    public StyleV2ProvisioningService(
        StyleEditorV2Registry registry,
        StyleV2ProvisioningEngine engine,
        StyleSetManager styleSetManager,
        StyleVariantManager styleVariantManager,
        ILogger<StyleV2ProvisioningService> logger)
    {
        this.registry = registry;
        this.engine = engine;
        this.styleSetManager = styleSetManager;
        this.styleVariantManager = styleVariantManager;
        this.logger = logger;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Only load StyleSets that already exist; never create new ones.
        foreach (var phase in registry.ReleaseReadyDescriptors.Select(descriptor => descriptor.Phase).Distinct())
        {
            // Phases were made distinct above, so each phase's sets are fetched once even when
            // several descriptors share that phase.
            var phaseSets = styleSetManager.GetPhaseSets(phase);
            // A null Custom list counts as empty, so that phase is skipped.
            foreach (var setName in phaseSets.Custom ?? Array.Empty<string>())
            {
                // Checked before each set, so cancelling stops between sets, and sets already
                // saved stay saved.
                cancellationToken.ThrowIfCancellationRequested();
                ProvisionStyleSet(phase, setName);
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// All work finishes synchronously in StartAsync, so there is nothing to stop.
    /// </summary>
    public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;

    /// <summary>
    /// Returns true only when the set was found, at least one descriptor was provisioned, and the
    /// set was saved.
    /// </summary>
    public bool ProvisionStyleSet(SetPhaseType phase, string setName)
    {
        // Null means the set is not in the cache or in storage, so nothing is created.
        var styleSet = styleSetManager.GetStyleSet(phase, setName, StyleSetLoadingMode.PreferCachedFallbackToStorage);
        if (styleSet == null)
        {
            return false;
        }

        var provisionedCount = 0;
        foreach (var descriptor in registry.ReleaseReadyDescriptors.Where(d => d.Phase == phase))
        {
            try
            {
                // The existence check is tied to this descriptor's identifier, while the save
                // callback uses whatever type the engine passes.
                var result = engine.Provision(
                    styleSet,
                    descriptor,
                    variantName => styleVariantManager.VariantExists(descriptor.Identifier, variantName),
                    (type, variantName, variant) => styleVariantManager.SaveStyleVariant(type, variantName, variant));
                if (result == StyleV2ProvisioningResult.Provisioned)
                {
                    provisionedCount++;
                    logger.LogInformation(
                        "Provisioned {TargetIdentifier} defaults in style set {StyleSetName}; legacy entries were preserved.",
                        descriptor.Identifier,
                        setName);
                    continue;
                }

                // Any result other than Provisioned or Failed is not counted and not logged.
                if (result == StyleV2ProvisioningResult.Failed)
                {
                    logger.LogWarning(
                        "Could not provision {TargetIdentifier} defaults in style set {StyleSetName}.",
                        descriptor.Identifier,
                        setName);
                }
            }
            catch (Exception ex)
            {
                // The count is not increased here, so a set whose descriptors all throw is not
                // saved.
                logger.LogError(
                    ex,
                    "Failed to provision {TargetIdentifier} defaults in style set {StyleSetName}. Legacy entries were left unchanged.",
                    descriptor.Identifier,
                    setName);
            }
        }

        // For example, two Failed results and one exception leave the count at 0, so the set is
        // not written.
        if (provisionedCount == 0)
        {
            return false;
        }

        // Decorating before the save means the stored set includes the registry's decoration.
        registry.Decorate(styleSet);
        styleSetManager.SaveStyleSet(styleSet, false);
        return true;
    }
}
