/*
 * Defines the style settings for a full-screen postgame overlay that shows a player's champion,
 * runes and items, as a tree of plain objects built from shared LayoutStyle, TextStyle and
 * ColorStyle values. ChampionStats is the root and holds four parts: the background container, the
 * champion name block, the rune block and the item block. The parameterless constructor fills
 * every part with defaults, while the four-argument one takes the parts ready made.
 * UpdateFileVersion then brings settings saved under an older version forward by applying each
 * later change in order.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes;

/// <summary>
/// The ConfigFileVersion of 1.4 matches the highest step in UpdateFileVersion, which is also the
/// version that method writes into FileVersion.
/// </summary>
[StyleVariant(OutDir = "postgame", TypeIdentifier = "ChampionStats", Category = "Fullscreen Overlays", Format = StyleVariantFormat.Configurable, Uri = "/analysis/player/items_and_runes/", MinimumFeature = Feature.UNKNOWN)]
[ConfigFileVersion("1.4")]
public class ChampionStats : IStyleVariant
{

    /// <summary>
    /// Starts at 1.0 and is raised only by UpdateFileVersion, and only when its 1.4 step runs.
    /// </summary>
    public Version FileVersion { get; set; } = new(1, 0);

    public ChampionStatsContainer Container { get; set; }

    public ChampionContainer ChampionInfoContainer { get; set; }

    public RuneContainer RuneContainer { get; set; }

    public ItemStats ItemStats { get; set; }


    /// <summary>
    /// Builds the default look: a gradient background, an 8em bold name over a 2.25rem subheading,
    /// and white text, icons and dividers throughout.
    /// </summary>
    public ChampionStats()
    {
        // UseCustomBackground starts false, so the gradient is stored as Background but is not
        // switched on.
        Container = new ChampionStatsContainer(new LayoutStyle("0px", "0px", new BorderStyle("5px", "", (ColorStyle)"#6052FF", "0px"), "100%", "100%", "none"),
            new ColorStyle("radial-gradient(circle at 30% 40%,#000000 40%, #000000 80%)"), false);

        // The first LayoutStyle fills ChampionImage and the second fills LayoutStyle, following
        // the constructor's parameter order. The templates are passed explicitly even though they
        // equal the constructor defaults.
        ChampionInfoContainer = new ChampionContainer(new LayoutStyle("0px", "0rem 0rem 0rem 0rem", new BorderStyle("", "", (ColorStyle)"", "0.75rem"), "100%", "100%", ""),
            new LayoutStyle("0px", "0px", new BorderStyle("", "", (ColorStyle)"", ""), "100%", "45%", "center"),
             new TextStyle("Roboto Flex", "bold", "8em", "left", (ColorStyle)"#FFFFFF", null, false, default, default),
             new TextStyle("Roboto Flex", "normal", "2.25rem", "left", (ColorStyle)"#FFFFFF", null, false, default, default), nameTemplate: "{{playerName}}", subHeadingTemplate: "{{championName}}");


        // The arguments are positional, and the constructor's order differs from its property
        // order. So this 6rem box becomes RunePathIcon, the text becomes Heading, and the 100%
        // layout becomes Container.
        RuneContainer = new RuneContainer(new LayoutStyle("0px", "0px", new BorderStyle("2px", "", (ColorStyle)"#FFFFFF", ""), "6rem", "6rem", ""),
            new TextStyle("Roboto Flex", "700", "4rem", "center", (ColorStyle)"#FFFFFF", null, false, default, default),
            new LayoutStyle("2rem 0rem 2.75rem 0rem", "0px", new BorderStyle("", "", (ColorStyle)"", ""), "100%", "100%", ""),
            new RuneIcon(text: new TextStyle("Roboto Flex", "bold", "1.5rem", "center", (ColorStyle)"#FFFFFF", null, false, default, default), layout: new LayoutStyle("0px", "0px", new BorderStyle("0px", "none", (ColorStyle)"transparent", "0px"), "7rem", "7rem", "center")),
            new RuneIcon(new TextStyle("Roboto Flex", "normal", "1rem", "center", (ColorStyle)"#FFFFFF", null, false, default, default), new LayoutStyle("0px", "0px", new BorderStyle("0px", "none", (ColorStyle)"transparent", "0px"), "5rem", "5rem", "center")),
            new Divider(new LayoutStyle("0px", "2rem 0rem 0rem 0rem", new BorderStyle("0px", "none", (ColorStyle)"transparent", "0px"), "auto", "0.25rem", "center"),
            new ColorStyle("#FFFFFF")));

        // The divider belongs to the ItemIcon, not to ItemStats itself, so item styling nests one
        // level deeper than rune styling.
        ItemStats = new ItemStats(layout: new LayoutStyle("2.5rem 0 1rem 0", "0px", new BorderStyle("0px", "none", (ColorStyle)"transparent", "0px"), "100%", "100%", ""),
            new TextStyle("Roboto Flex", "700", "4rem", "center", (ColorStyle)"#FFFFFF", null, false, default, default), new ItemIcon(layout: new LayoutStyle("0px", "0px", new BorderStyle("3px", "", (ColorStyle)"#FFFFFF", "0px"), "7rem", "7rem", "center"),
            text: new TextStyle("Roboto Flex", "700", "1.5rem", "center", (ColorStyle)"#FFFFFF", null, false, default, default),
            new Divider(new LayoutStyle("0px", "0rem", new BorderStyle("", "", (ColorStyle)"", ""), "auto", "0.25rem", "center"), new ColorStyle("#FFFFFF"))));
    }

    /// <summary>
    /// Stores the given parts as they are, with no checks. UpdateFileVersion later reads Container,
    /// RuneContainer and ChampionInfoContainer, so those must not be null when it runs.
    /// </summary>
    public ChampionStats(ChampionStatsContainer container, ChampionContainer championInfoContainer, RuneContainer runeContainer, ItemStats itemStats)
    {
        Container = container;
        ChampionInfoContainer = championInfoContainer;
        RuneContainer = runeContainer;
        ItemStats = itemStats;
    }

    /// <summary>
    /// Each step runs when previous is below its threshold, so older files pass through every later
    /// step. For example, previous 1.2 skips the margin and divider steps, resets both templates
    /// and ends with FileVersion 1.4.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {

        // System.Version compares component by component, so 1.0 is below 1.1 and this step runs
        // for files saved at 1.0.
        if (previous < new Version(1, 1))
        {
            Container.LayoutStyle.Margin = "0rem 0rem 0rem 0rem";
        }

        if (previous < new Version(1, 2))
        {
            RuneContainer.Divider.Color = (ColorStyle)"#FFFFFF";
        }

        if (previous < new Version(1, 3))
        {
            ChampionInfoContainer.NameTemplate = "{{playerName}}";
        }

        // FileVersion is set only inside this last step, so a call with previous at 1.4 or above
        // leaves it unchanged.
        if (previous < new Version(1, 4))
        {
            ChampionInfoContainer.SubHeadingTemplate = "{{championName}}";
            FileVersion = new(1, 4);
        }

    }
}

public class ChampionStatsContainer
{

    public ChampionStatsContainer(LayoutStyle layoutStyle, ColorStyle background, bool useCustomBackground)
    {
        LayoutStyle = layoutStyle;
        Background = background;
        UseCustomBackground = useCustomBackground;
    }

    public LayoutStyle LayoutStyle { get; set; }
    public ColorStyle Background { get; set; }
    public bool UseCustomBackground { get; set; }
}

public class ChampionContainer
{

    /// <summary>
    /// The two template strings default to placeholders wrapped in double braces, and
    /// UpdateFileVersion restores these same values for older files.
    /// </summary>
    public ChampionContainer(LayoutStyle championImage, LayoutStyle layoutStyle, TextStyle heading, TextStyle subHeading, string nameTemplate = "{{playerName}}", string subHeadingTemplate = "{{championName}}")
    {
        ChampionImage = championImage;
        LayoutStyle = layoutStyle;
        Heading = heading;
        SubHeading = subHeading;
        NameTemplate = nameTemplate;
        SubHeadingTemplate = subHeadingTemplate;
    }

    public LayoutStyle ChampionImage { get; set; }
    public LayoutStyle LayoutStyle { get; set; }
    public TextStyle Heading { get; set; }
    public TextStyle SubHeading { get; set; }
    public string NameTemplate { get; set; }
    public string SubHeadingTemplate { get; set; }
}

public class RuneContainer
{
    public RuneContainer(LayoutStyle runePathIcon, TextStyle heading, LayoutStyle container, RuneIcon keyStone, RuneIcon runes, Divider divider)
    {
        Heading = heading;
        Container = container;
        RunePathIcon = runePathIcon;
        KeyStone = keyStone;
        Runes = runes;
        Divider = divider;
    }

    public TextStyle Heading { get; set; }
    public LayoutStyle Container { get; set; }
    public LayoutStyle RunePathIcon { get; set; }
    public RuneIcon KeyStone { get; set; }
    public RuneIcon Runes { get; set; }
    public Divider Divider { get; set; }
}

/// <summary>
/// Shared by KeyStone and Runes, which differ only in the sizes they are given.
/// </summary>
public class RuneIcon
{
    public RuneIcon(TextStyle text, LayoutStyle layout)
    {
        Text = text;
        Layout = layout;
    }

    public TextStyle Text { get; set; }
    public LayoutStyle Layout { get; set; }
}

/// <summary>
/// Used both in RuneContainer and inside ItemIcon; the 1.2 migration rewrites only the rune
/// divider's Color.
/// </summary>
public class Divider
{
    public Divider(LayoutStyle layout, ColorStyle color)
    {
        Layout = layout;
        Color = color;
    }

    public LayoutStyle Layout { get; set; }
    public ColorStyle Color { get; set; }
}

/// <summary>
/// Groups the item section's outer layout, its heading text and the style applied to each item
/// icon.
/// </summary>
public class ItemStats
{
    public ItemStats(LayoutStyle layout, TextStyle heading, ItemIcon item)
    {
        Layout = layout;
        Heading = heading;
        Item = item;
    }

    public LayoutStyle Layout { get; set; }
    public TextStyle Heading { get; set; }
    public ItemIcon Item { get; set; }
}

public class ItemIcon
{
    public ItemIcon(LayoutStyle layout, TextStyle text, Divider divider)
    {
        Layout = layout;
        Text = text;
        Divider = divider;
    }

    public LayoutStyle Layout { get; set; }
    public TextStyle Text { get; set; }
    public Divider Divider { get; set; }
}
