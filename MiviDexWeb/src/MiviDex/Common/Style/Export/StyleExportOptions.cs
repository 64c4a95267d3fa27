namespace MiviDex.Common.Style.Export;

/// <summary>
/// Where a style set package is written and whether the assets its variants name go with it.
/// </summary>
public class StyleExportOptions
{
    public bool IncludeAssets { get; set; }
    public string TargetDirectory { get; set; } = "";
}
