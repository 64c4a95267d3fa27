using MiviDex.Common.Style.Set;

namespace MiviDex.Common.Style;

/// <summary>
/// A variant type of the v2 style editor: its identifier and phase, the v1 identifiers it replaces,
/// its name in the editor and whether it is released.
/// </summary>
public class StyleEditorV2Descriptor
{
    public required Type StyleType { get; init; }
    public required string Identifier { get; init; }
    public required SetPhaseType Phase { get; init; }
    public required string DisplayName { get; init; }
    public required IReadOnlyList<string> LegacyIdentifiers { get; init; }
    public bool ReleaseReady { get; init; }

    /// <summary>
    /// A new variant of the type with its defaults.
    /// </summary>
    public IStyleVariant CreateDefault() => (IStyleVariant)Activator.CreateInstance(StyleType)!;
}
