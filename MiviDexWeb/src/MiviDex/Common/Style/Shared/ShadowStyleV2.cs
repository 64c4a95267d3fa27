namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A CSS box shadow, drawn only while Enabled.
/// </summary>
public class ShadowStyleV2
{
    public bool Enabled { get; set; }
    public ColorStyleV2 Color { get; set; } = new();
    public string OffsetX { get; set; } = "";
    public string OffsetY { get; set; } = "";
    public string Blur { get; set; } = "";
    public string Spread { get; set; } = "";
    public bool Inset { get; set; }

    public ShadowStyleV2()
    {
    }

    /// <summary>
    /// The capitalised and alternate spellings win over the camel-case parameter. Spread has one
    /// spelling only.
    /// </summary>
    public ShadowStyleV2(bool enabled = false, ColorStyleV2? color = null, string offsetX = "", string offsetY = "", string blur = "",
        string spread = "", bool inset = false,
        // The other spellings the style files use for the same values.
        bool? Enabled = null, ColorStyleV2? Color = null, string? horizontal = null, string? vertical = null, string? Y = null, string? OffsetY = null,
        string? Blur = null, string? blurRadius = null, bool? Inset = null)
    {
        this.Enabled = Enabled ?? enabled;
        // Color is never null after construction, even when neither spelling is given.
        this.Color = color ?? Color ?? new ColorStyleV2();
        OffsetX = horizontal ?? offsetX;
        // The first non-null wins, in the order OffsetY, vertical, Y, offsetY.
        this.OffsetY = OffsetY ?? vertical ?? Y ?? offsetY;
        this.Blur = Blur ?? blurRadius ?? blur;
        Spread = spread;
        this.Inset = Inset ?? inset;
    }
}
