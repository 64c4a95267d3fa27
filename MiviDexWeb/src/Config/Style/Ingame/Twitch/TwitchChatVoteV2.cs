/*
 * Holds the version 2.0 chat-vote style as nested nodes that carry StyleNodeMeta for the V2
 * editor, which the attribute links to "TwitchChatVote". All defaults come from property
 * initializers that call StyleElementDefaultsV2 helpers, so a new instance is complete without a
 * constructor. Node ids are dotted paths whose prefixes follow the property nesting, for example
 * "chat-vote.header.title". The layout is a root container, a header with the title and
 * total-votes badge, an options column, and one option style with summary, label, votes, track and
 * fill. UpdateFileVersion is empty, so older files load unchanged.
 */
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Ingame.Twitch;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "TwitchChatVoteV2", Category = "Twitch", Format = StyleVariantFormat.Json)]
[StyleEditorV2("Twitch Chat Vote", "TwitchChatVote")]
[ConfigFileVersion("2.0")]
public class TwitchChatVoteV2 : IStyleVariant
{
    /// <summary>
    /// With this System.Text.Json attribute the node metadata is read and written as "_node" rather
    /// than "Node", in this class and in the option class.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("chat-vote", "Twitch Chat Vote", "container", 0);
    public ContainerStyleV2 Container { get; set; } = CreateRootContainer();
    public ContainerElementStyleV2 Header { get; set; } = CreateHeader();
    public TextStyleV2 Title { get; set; } = CreateTitle();
    /// <summary>
    /// The displayed strings are kept apart from their styles, so editing the wording leaves the
    /// text styling alone.
    /// </summary>
    public string TitleText { get; set; } = "Vote in chat";
    public TextElementStyleV2 TotalVotes { get; set; } = CreateTotalVotes();
    public string TotalVotesLabel { get; set; } = "Total";
    public ContainerElementStyleV2 Options { get; set; } = CreateOptions();
    /// <summary>
    /// A single option style object rather than a list, created with its own property defaults.
    /// </summary>
    public TwitchChatVoteOptionStyleV2 Option { get; set; } = new();

    public Version FileVersion { get; set; } = new Version(2, 0);

    /// <summary>
    /// Empty body: nothing is migrated, so values from a file with any earlier version stay as they
    /// were read.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {
    }

    private static ContainerStyleV2 CreateRootContainer()
    {
        // The root is a flex column with 1rem gap and 1.25rem padding. It is absolutely positioned
        // 3rem from the bottom and left with z-index 999, and has a 1px solid purple border with
        // 0.75rem radius and a shadow.
        return StyleElementDefaultsV2.Container(
            new LayoutStyleV2("flex", "column")
            {
                Gap = "1rem",
                Padding = "1.25rem"
            },
            new SizingStyleV2("22rem", "18rem"),
            new PositionTransformStyleV2("absolute")
            {
                Bottom = "3rem",
                Left = "3rem",
                ZIndex = "999"
            },
            new ColorStyleV2("#11131FEE"),
            new BorderStyleV2(new ColorStyleV2("#9146FF"), "1px", "solid", "0.75rem"),
            new ShadowStyleV2(true, new ColorStyleV2("#00000080"), null, "0.75rem", "2rem"));
    }

    private static ContainerElementStyleV2 CreateHeader()
    {
        // A flex row using space-between and center alignment, which places its first and last
        // children at opposite ends and centers them vertically.
        return StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node("chat-vote.header", "Header", "container", 0),
            StyleElementDefaultsV2.Container(new LayoutStyleV2("flex")
            {
                Gap = "1rem",
                JustifyContent = "space-between",
                AlignItems = "center"
            }));
    }

    private static TextStyleV2 CreateTitle()
    {
        // The font is the CSS variable --lb-global-font rather than a fixed family, so it follows
        // whatever value that variable has where the overlay renders.
        return StyleElementDefaultsV2.Text(
            StyleElementDefaultsV2.Node("chat-vote.header.title", "Prompt", "text", 0),
            new ColorStyleV2("#E6E2F2"),
            "var(--lb-global-font)",
            "800",
            "0.9rem",
            "left",
            "1.1rem");
    }

    private static TextElementStyleV2 CreateTotalVotes()
    {
        // Combines a text node and a container node under one element. The text color is null, and
        // the container passes null for sizing and position. The 999px radius with a transparent
        // border gives the badge fully rounded ends.
        return StyleElementDefaultsV2.TextElement(
            StyleElementDefaultsV2.Node("chat-vote.header.total", "Total Votes", "container", 0),
            StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node("chat-vote.header.total.text", "Total Votes Text", "text", 0), null, "var(--lb-global-font)", "800", "0.75rem", "center", "1rem"),
            StyleElementDefaultsV2.Container(new LayoutStyleV2("")
            {
                Padding = "0.375rem 0.625rem"
            }, null, null, new ColorStyleV2("#FFFFFF1A"), new BorderStyleV2(new ColorStyleV2("transparent"), "", "", "999px")));
    }

    private static ContainerElementStyleV2 CreateOptions()
    {
        // Only a vertical flex column with 0.75rem gap; each option is styled through Option
        // instead.
        return StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node("chat-vote.options", "Options", "container", 1),
            StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", "column")
            {
                Gap = "0.75rem"
            }));
    }
}

/// <summary>
/// Style for a single vote option: a column whose summary row holds label and vote count, followed
/// by a track that contains a fill.
/// </summary>
public class TwitchChatVoteOptionStyleV2
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("chat-vote.option", "Option", "container", 0);
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", "column")
    {
        Gap = "0.375rem"
    });
    public ContainerElementStyleV2 Summary { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("chat-vote.option.summary", "Option Summary", "container", 0),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("flex")
        {
            Gap = "0.75rem",
            JustifyContent = "space-between",
            AlignItems = "baseline"
        }));
    /// <summary>
    /// Label passes a null color, while Votes sets #D8C8FF. Both use the global font variable and a
    /// 1rem line value.
    /// </summary>
    public TextStyleV2 Label { get; set; } = StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node("chat-vote.option.label", "Option Label", "text", 0), null, "var(--lb-global-font)", "700", "0.8rem", "left", "1rem");
    public TextStyleV2 Votes { get; set; } = StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node("chat-vote.option.votes", "Vote Count", "text", 0), new ColorStyleV2("#D8C8FF"), "var(--lb-global-font)", "800", "0.8rem", "right", "1rem");
    /// <summary>
    /// The track's last sizing value is 0.5rem and the fill's is 100%. Both use a 999px radius, so
    /// the fill keeps the same rounded shape inside the track.
    /// </summary>
    public ContainerElementStyleV2 Track { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("chat-vote.option.track", "Vote Track", "container", 1),
        StyleElementDefaultsV2.Container(null, new SizingStyleV2("100%", "", "", "0.5rem"), null, new ColorStyleV2("#FFFFFF1F"), new BorderStyleV2(new ColorStyleV2("transparent"), "", "", "999px")));
    public ContainerElementStyleV2 Fill { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("chat-vote.option.fill", "Vote Fill", "container", 0),
        StyleElementDefaultsV2.Container(null, new SizingStyleV2("100%", "", "", "100%"), null, new ColorStyleV2("#9146FF"), new BorderStyleV2(new ColorStyleV2("transparent"), "", "", "999px")));
}
