namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A named alternative background colour of a container, which the overlay picks by its key (for
/// example the team side).
/// </summary>
public class BackgroundColorVariantV2
{
    public string Key { get; set; } = "";
    public string Label { get; set; } = "";
    public ColorStyleV2 Color { get; set; } = new();

    public BackgroundColorVariantV2()
    {
    }

    public BackgroundColorVariantV2(string key, string label, ColorStyleV2 color)
    {
        Key = key;
        Label = label;
        Color = color;
    }
}
