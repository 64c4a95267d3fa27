using System.Reflection;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Set;

namespace MiviDex.Common.Style;

/// <summary>
/// The v2 editor's variant types, read from their [StyleEditorV2] and [StyleVariant] attributes.
/// </summary>
public class StyleEditorV2Registry
{
    private readonly List<StyleEditorV2Descriptor> _descriptors = [];

    /// <summary>
    /// The registry is built once from the type cache. Types without both attributes, or whose
    /// OutDir is not a phase name, are left out. Attributes are read non-inherited.
    /// </summary>
    public StyleEditorV2Registry(StyleVariantManager styleVariantManager)
    {
        foreach (var type in styleVariantManager.StyleTypeCache.Values)
        {
            var editor = type.GetCustomAttribute<StyleEditorV2Attribute>(false);
            var variant = type.GetCustomAttribute<StyleVariantAttribute>(false);
            if (editor == null || variant == null || !SetPhaseTypeExtensions.TryFromFriendlyString(variant.OutDir, out var phase))
            {
                continue;
            }

            _descriptors.Add(new StyleEditorV2Descriptor
            {
                StyleType = type,
                Identifier = variant.TypeIdentifier,
                Phase = phase,
                DisplayName = editor.DisplayName,
                LegacyIdentifiers = editor.LegacyIdentifiers,
                ReleaseReady = editor.ReleaseReady
            });
        }
    }

    public IReadOnlyList<StyleEditorV2Descriptor> Descriptors => _descriptors;

    public IEnumerable<StyleEditorV2Descriptor> ReleaseReadyDescriptors => _descriptors.Where(d => d.ReleaseReady);

    /// <summary>
    /// Identifiers match case-insensitively, and the first descriptor in cache order wins if two
    /// share one.
    /// </summary>
    public StyleEditorV2Descriptor? FindByIdentifier(SetPhaseType phase, string identifier) =>
        _descriptors.FirstOrDefault(d => d.Phase == phase && string.Equals(d.Identifier, identifier, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The descriptor that replaces a v1 identifier.
    /// </summary>
    public StyleEditorV2Descriptor? FindByLegacyIdentifier(SetPhaseType phase, string legacyIdentifier) =>
        _descriptors.FirstOrDefault(d => d.Phase == phase
            && d.LegacyIdentifiers.Contains(legacyIdentifier, StringComparer.OrdinalIgnoreCase));

    /// <summary>
    /// An unknown identifier counts as not release-ready.
    /// </summary>
    public bool IsReleaseReady(SetPhaseType phase, string identifier) => FindByIdentifier(phase, identifier)?.ReleaseReady == true;

    /// <summary>
    /// Gives the set's entries of editor types their editor names.
    /// </summary>
    public void Decorate(StyleSet styleSet)
    {
        // The entries' DisplayName is changed in place. Entries without a descriptor keep their
        // own name.
        foreach (var (identifier, entry) in styleSet)
        {
            var descriptor = FindByIdentifier(styleSet.Phase, identifier);
            if (descriptor != null)
            {
                entry.DisplayName = descriptor.DisplayName;
            }
        }
    }

    /// <summary>
    /// A copy of the set with only the released editor types' entries (and their values), as the
    /// editor shows it.
    /// </summary>
    public StyleSet CreateReleaseView(StyleSet styleSet)
    {
        // The view shares the GlobalProperties dictionary with the source set, so changes to it
        // show in both. Style is filtered into a new case-insensitive dictionary, and a null Style
        // stays null.
        var view = new StyleSet(styleSet.Manager, styleSet.Phase, styleSet.Name)
        {
            GlobalProperties = styleSet.GlobalProperties,
            Style = styleSet.Style?
                .Where(style => IsReleaseReady(styleSet.Phase, style.Key))
                .ToDictionary(style => style.Key, style => style.Value, StringComparer.OrdinalIgnoreCase)
        };
        foreach (var (identifier, entry) in styleSet)
        {
            if (IsReleaseReady(styleSet.Phase, identifier))
            {
                view[identifier] = entry;
            }
        }

        Decorate(view);
        return view;
    }
}
