using System.Reflection;
using System.Text.Json.Serialization;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Exceptions;

namespace MiviDex.Common.Style.Set;

/// <summary>
/// A named selection of variants for one phase: one entry per variant type identifier, naming the
/// variant its overlay uses. Style holds the entries' variant values when the set was loaded with
/// them. Written to JSON by StyleSetJsonConverter.
/// </summary>
[JsonConverter(typeof(StyleSetJsonConverter))]
public class StyleSet : Dictionary<string, StyleSetEntry>
{
    /// <summary>
    /// Raised when an entry of any set is added or changed.
    /// </summary>
    public static event EventHandler<StyleSetUpdatedEventArgs>? StyleSetUpdated;

    public StyleSetManager? Manager { get; }
    public string Name { get; set; } = "";
    public SetPhaseType Phase { get; set; }
    public Dictionary<string, string> GlobalProperties { get; set; } = new();
    public Dictionary<string, object>? Style { get; set; }

    public StyleSet() : base(StringComparer.OrdinalIgnoreCase)
    {
    }

    public StyleSet(StyleSetManager? manager, SetPhaseType phase) : this()
    {
        Manager = manager;
        Phase = phase;
    }

    public StyleSet(StyleSetManager? manager, SetPhaseType phase, string name) : this(manager, phase)
    {
        Name = name;
    }

    public bool ContainsVariantType<T>() where T : IStyleVariant => ContainsKey(GetIdentifier(typeof(T)));

    /// <summary>
    /// Adds the entry for T. Throws StyleSetDuplicateVariantException when the set has one.
    /// </summary>
    public void AddVariantEntry<T>(string variantName, bool makeActive) where T : IStyleVariant
    {
        var identifier = GetIdentifier(typeof(T));
        if (ContainsKey(identifier))
        {
            throw new StyleSetDuplicateVariantException(Name, identifier);
        }

        SetEntry(typeof(T), identifier, variantName, makeActive);
    }

    /// <summary>
    /// Points the entry for T at a variant, adding the entry when the set has none.
    /// </summary>
    public void UpdateVariantEntry<T>(string variantName, bool isActive) where T : IStyleVariant
    {
        SetEntry(typeof(T), GetIdentifier(typeof(T)), variantName, isActive);
    }

    public bool RemoveVariantEntry(string variantIdentifier) => Remove(variantIdentifier);

    private void SetEntry(Type type, string identifier, string variantName, bool isActive)
    {
        var attribute = type.GetCustomAttribute<StyleVariantAttribute>(false)!;
        this[identifier] = new StyleSetEntry
        {
            Variant = variantName,
            IsActive = isActive,
            Category = attribute.Category,
            Uri = attribute.Uri,
            MinimumFeature = attribute.EffectiveMinimumFeature,
            DisplayName = type.GetCustomAttribute<StyleEditorV2Attribute>(false)?.DisplayName
        };
        StyleSetUpdated?.Invoke(this, new StyleSetUpdatedEventArgs(Name, identifier, variantName, isActive));
    }

    private static string GetIdentifier(Type type) =>
        type.GetCustomAttribute<StyleVariantAttribute>(false)?.TypeIdentifier
        ?? throw new ArgumentException($"{type.Name} has no {nameof(StyleVariantAttribute)}.");
}
