namespace MiviDex.Common.Style.Shared;

/// <summary>
/// The outline drawn around text; an empty colour draws none. A colour string converts to an outline.
/// </summary>
public class TextOutline
{
    public string Color { get; set; } = "";

    public TextOutline()
    {
    }

    public TextOutline(string color)
    {
        Color = color;
    }

    public static implicit operator TextOutline(string color) => new(color);
}
