using MiviDex.Common.Style.Set;

namespace MiviDex.Common.Style.Export;

/// <summary>
/// The outcome of an import: the set it created and what came with it, or why it failed.
/// </summary>
public class StyleImportResult
{
    public bool Success { get; set; }
    public StyleImportErrorKind ErrorKind { get; set; }
    public string? ErrorMessage { get; set; }
    public List<string> Warnings { get; set; } = [];
    public string? StyleSetName { get; set; }
    public SetPhaseType Phase { get; set; }
    public int VariantsImported { get; set; }
    public int AssetsImported { get; set; }

    public static StyleImportResult Failed(StyleImportErrorKind kind, string message) =>
        new() { ErrorKind = kind, ErrorMessage = message };
}
