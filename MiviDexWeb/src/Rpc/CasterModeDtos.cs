namespace MiviDex.Web.Rpc;

public partial class CasterModeConfigJsonDto
{
    /// <summary>
    /// Carries the configuration as raw JSON text; empty by default.
    /// </summary>
    public string Json { get; set; } = "";
}

public partial class CasterActiveOverlaysDto
{
    /// <summary>
    /// Never null by default; an empty array means no overlays are active.
    /// </summary>
    public string[] Overlays { get; set; } = System.Array.Empty<string>();
}
