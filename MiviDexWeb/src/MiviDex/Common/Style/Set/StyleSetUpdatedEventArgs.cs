namespace MiviDex.Common.Style.Set;

/// <summary>
/// A style set's entry for a variant type changed: the set, the type identifier, the variant it now
/// uses and whether it is shown.
/// </summary>
public class StyleSetUpdatedEventArgs : EventArgs
{
    public string StyleSetName { get; }
    public string VariantType { get; }
    public string VariantName { get; }
    public bool VariantIsActive { get; }

    public StyleSetUpdatedEventArgs(string styleSetName, string variantType, string variantName, bool variantIsActive)
    {
        StyleSetName = styleSetName;
        VariantType = variantType;
        VariantName = variantName;
        VariantIsActive = variantIsActive;
    }
}
