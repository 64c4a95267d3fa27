namespace MiviDex.Common.Style.Set;

/// <summary>
/// How StyleSetManager.GetStyleSet loads a set.
/// </summary>
public enum StyleSetLoadingMode
{
    /// <summary>
    /// Reads the set from storage with only its entries, which name the variants.
    /// </summary>
    OnLoadReference,
    /// <summary>
    /// Reads the set from storage and the values of its entries' variants into Style.
    /// </summary>
    OnLoadRaw,
    /// <summary>
    /// Returns the set loaded or saved last, reading it from storage when there is none.
    /// </summary>
    PreferCachedFallbackToStorage
}
