namespace MiviDex.Common.Config;

/// <summary>
/// A saved telestrator brush: colour, width, layer, tips, line style, vanish time and area/outline
/// options. A null value leaves that property as the drawing tool has it.
/// </summary>
public class BrushPreset
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string? Color { get; set; }
    public float? Width { get; set; }
    public string? Layer { get; set; }
    public string? StartTip { get; set; }
    public string? EndTip { get; set; }
    public string? LineStyle { get; set; }
    public float? VanishTime { get; set; }
    public string? TimeMode { get; set; }
    public string? AreaMode { get; set; }
    public bool? HasOutline { get; set; }
    public string? OutlineColor { get; set; }
    public string? FillColor { get; set; }
    public float? FillOpacity { get; set; }
}
