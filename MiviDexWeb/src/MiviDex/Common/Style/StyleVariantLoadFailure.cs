namespace MiviDex.Common.Style;

/// <summary>
/// A variant file that could not be read: which variant and why.
/// </summary>
public record StyleVariantLoadFailure(string VariantType, string VariantName, string Path, string Error);
