namespace MiviDex.Common.Style.Shared;

/// <summary>
/// An ImageStyle for a champion icon, with the kind of champion picture it shows.
/// </summary>
public class ChampionIconStyle : ImageStyle
{
    public ChampionIconType IconType { get; set; }

    public ChampionIconStyle()
    {
    }

    public ChampionIconStyle(string padding = "", string margin = "", BorderStyle? border = null, string height = "", string width = "",
        string align = "", ObjectFit objectFit = ObjectFit.Cover, float opacity = 1f, ChampionIconType iconType = ChampionIconType.Storage)
        : base(padding, margin, border, height, width, align, objectFit, opacity)
    {
        IconType = iconType;
    }
}
