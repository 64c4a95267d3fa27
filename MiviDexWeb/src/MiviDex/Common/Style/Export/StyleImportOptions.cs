namespace MiviDex.Common.Style.Export;

/// <summary>
/// Whether an import replaces the set, variants and assets it collides with, and the name to give
/// the imported set instead of the package's.
/// </summary>
public class StyleImportOptions
{
    public bool OverwriteExisting { get; set; }
    public string? RenameStyleSetTo { get; set; }
}
