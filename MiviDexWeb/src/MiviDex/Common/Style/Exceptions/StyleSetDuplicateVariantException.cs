namespace MiviDex.Common.Style.Exceptions;

/// <summary>
/// A style set already has an entry for the variant type that was to be added.
/// </summary>
public class StyleSetDuplicateVariantException : Exception
{
    public StyleSetDuplicateVariantException(string styleSetName, string variantType)
        : base($"Style set '{styleSetName}' already has an entry for {variantType}.")
    {
    }
}
