namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A player's card on a scoreboard: the card, the champion portrait, the name and a second text line.
/// </summary>
public class ScoreboardPlayerCardStyleV2 : ContainerElementStyleV2
{
    public ImageElementStyleV2 Portrait { get; set; } = new();
    public TextElementStyleV2 Name { get; set; } = new();
    public TextElementStyleV2 Stats { get; set; } = new();

    public ScoreboardPlayerCardStyleV2()
    {
    }

    public ScoreboardPlayerCardStyleV2(StyleNodeMeta node, ContainerStyleV2 container, ImageElementStyleV2 portrait,
        TextElementStyleV2 name, TextElementStyleV2 stats)
        : base(node, container)
    {
        Portrait = portrait;
        Name = name;
        Stats = stats;
    }
}
