using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Set;
using System;
using System.Linq;
using System.Reflection;

namespace MiviDex.Web.Services.StyleMigration;

/// <summary>
/// Provisions v2 editors (ADR-057) from the v1 selections the user already holds.
///
/// The v1 entries are left untouched; the new v2 entry reuses the variant name of the first
/// v1 entry found and is active when any of the v1 entries is active.
/// </summary>
public sealed class StyleV2ProvisioningEngine
{
    /// <summary>
    /// Provisions <paramref name="descriptor"/>'s v2 set from the first of its v1 identifiers
    /// present in the set.
    /// </summary>
    /// <returns>
    /// <see cref="StyleV2ProvisioningResult.Provisioned"/> when the set was just created,
    /// <see cref="StyleV2ProvisioningResult.AlreadyProvisioned"/> when it already exists,
    /// <see cref="StyleV2ProvisioningResult.NotApplicable"/> when none of its v1 identifiers exist,
    /// and <see cref="StyleV2ProvisioningResult.Failed"/> when a variant could not be persisted.
    /// </returns>
    public StyleV2ProvisioningResult Provision(StyleSet styleSet, StyleEditorV2Descriptor descriptor, Func<string, bool> targetVariantExists, Func<Type, string, IStyleVariant, bool> saveTargetVariant)
    {
        // An existing v2 entry is never touched, so provisioning can run again safely.
        if (styleSet.ContainsKey(descriptor.Identifier))
            return StyleV2ProvisioningResult.AlreadyProvisioned;

        // Kept in LegacyIdentifiers order, which decides whose variant name wins.
        var candidates = descriptor.LegacyIdentifiers
            .Where(styleSet.ContainsKey)
            .Select(identifier => styleSet[identifier])
            .ToList();

        if (candidates.Count == 0)
            return StyleV2ProvisioningResult.NotApplicable;

        var entry = candidates[0];

        var variant = entry.Variant;
        // A blank variant name cannot address a stored variant, so nothing is written.
        if (string.IsNullOrWhiteSpace(variant))
            return StyleV2ProvisioningResult.Failed;

        // The default is saved only when no variant of that name exists, so an existing v2 variant
        // is kept as it is.
        if (!targetVariantExists(variant))
        {
            var defaultVariant = descriptor.CreateDefault();
            if (!saveTargetVariant(descriptor.StyleType, variant, defaultVariant))
                return StyleV2ProvisioningResult.Failed;
        }

        // A missing attribute throws after a default variant may already have been saved.
        var attribute = descriptor.StyleType.GetCustomAttribute<StyleVariantAttribute>()
            ?? throw new InvalidOperationException($"{descriptor.StyleType.Name} has no {nameof(StyleVariantAttribute)}.");

        styleSet.Add(descriptor.Identifier, new StyleSetEntry
        {
            Variant = variant,
            Category = attribute.Category,
            IsActive = candidates.Any(e => e.IsActive),
            Uri = attribute.Uri,
            MinimumFeature = attribute.EffectiveMinimumFeature,
            DisplayName = descriptor.DisplayName
        });

        return StyleV2ProvisioningResult.Provisioned;
    }
}
