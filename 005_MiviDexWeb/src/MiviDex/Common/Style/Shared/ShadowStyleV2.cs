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

    public ShadowStyleV2(bool enabled, ColorStyleV2? color = null, string offsetX = "", string offsetY = "", string blur = "",
        string spread = "", bool inset = false)
    {
        Enabled = enabled;
        Color = color ?? new ColorStyleV2();
        OffsetX = offsetX;
        OffsetY = offsetY;
        Blur = blur;
        Spread = spread;
        Inset = inset;
    }
}
