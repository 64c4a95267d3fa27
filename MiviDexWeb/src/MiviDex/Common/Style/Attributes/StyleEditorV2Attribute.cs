namespace MiviDex.Common.Style.Attributes;

/// <summary>
/// Lists a variant in the v2 style editor under DisplayName. LegacyIdentifiers are the
/// TypeIdentifiers of the older variants it replaces; only ReleaseReady variants are shown.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class StyleEditorV2Attribute : Attribute
{
    public string DisplayName { get; }
    public string[] LegacyIdentifiers { get; }
    public bool ReleaseReady { get; set; }

    public StyleEditorV2Attribute(string displayName, params string[] legacyIdentifiers)
    {
        DisplayName = displayName;
        LegacyIdentifiers = legacyIdentifiers;
    }
}
