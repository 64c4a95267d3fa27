namespace MiviDex.Common.Style.Export;

/// <summary>
/// The outcome of an export: the package file, the hash of its content and what it holds.
/// </summary>
public class StyleExportResult
{
    public bool Success { get; set; }
    public string? ErrorMessage { get; set; }
    public List<string> Warnings { get; set; } = [];
    public string? ExportPath { get; set; }
    public string? ContentHash { get; set; }
    public int VariantsExported { get; set; }
    public int AssetsExported { get; set; }
}
