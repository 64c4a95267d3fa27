/*
 * Builds the default style tree for a Twitch poll overlay, which System.Text.Json serializes into
 * a saved style. TwitchPollV2 holds the root container and the header, choices and total-votes
 * parts, each filled by a private static factory through StyleElementDefaultsV2. One
 * TwitchPollChoiceStyleV2 instance describes the look of a single poll option, with its label,
 * percentage, track and fill. Every part carries a StyleNodeMeta whose dotted id places it in the
 * tree, so the structure comes from those ids rather than from how the C# properties are nested.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Ingame.Twitch;

/// <summary>
/// OutDir, TypeIdentifier and Category decide where and under which name the generated style lands;
/// renaming TypeIdentifier detaches existing saved styles of this variant.
/// </summary>
[StyleVariant(OutDir = "ingame", TypeIdentifier = "TwitchPollV2", Category = "Twitch")]
[StyleEditorV2("Twitch Poll", new[] { "TwitchPoll" })]
[ConfigFileVersion("2.0")]
public class TwitchPollV2 : IStyleVariant
{
    // Serialized as "_node" so the editor's metadata key cannot clash with a style property named
    // Node.
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } =
        StyleElementDefaultsV2.Node("poll", "Twitch Poll", "container");
    // Root box for the whole poll; the header, choices and total-votes parts are stacked inside
    // its column layout with 1rem gaps.
    public ContainerStyleV2 Container { get; set; } = CreateRootContainer();

    // Title and Timer are sibling properties here, but their ids place them under poll.header, so
    // this flex row is what lays them out side by side.
    public ContainerElementStyleV2 Header { get; set; } = CreateHeader();

    // A bare TextStyleV2 with no container of its own, unlike Timer and TotalVotes, so the
    // question gets no background or padding.
    public TextStyleV2 Title { get; set; } = CreateTitle();

    // Text wrapped in its own container so the countdown can sit on a purple pill separate from
    // the question.
    public TextElementStyleV2 Timer { get; set; } = CreateTimer();

    // Only the list layout for the options; how each option looks comes from Choice.
    public ContainerElementStyleV2 Choices { get; set; } = CreateChoices();

    // A single style object rather than a list, so new() takes every default from the field
    // initializers of TwitchPollChoiceStyleV2.
    public TwitchPollChoiceStyleV2 Choice { get; set; } = new();

    // The ids of this part and its text sit under poll.total, so it is a separate branch from
    // poll.choices rather than part of the list.
    public TextElementStyleV2 TotalVotes { get; set; } = CreateTotalVotes();

    // Must match the ConfigFileVersion attribute above, otherwise a newly created style looks
    // older than its own schema.
    public Version FileVersion { get; set; } = new("2.0");

    // Empty on purpose: version 2.0 is the only shape this style has, so loaded files need no
    // upgrade step.
    public void UpdateFileVersion(Version previous)
    {
    }

    // Pinned absolutely 3rem from the top and right corner, with ZIndex 999 so the poll stays
    // above other overlay layers; the background hex carries an alpha byte (EE) for slight
    // transparency.
    private static ContainerStyleV2 CreateRootContainer() =>
        StyleElementDefaultsV2.Container(
            layout: new LayoutStyleV2(
                Display: "flex",
                FlexDirection: "column",
                Gap: "1rem",
                Padding: "1.25rem"
            ),
            sizing: new SizingStyleV2(Width: "22rem", MinWidth: "18rem"),
            positionTransform: new PositionTransformStyleV2(
                Position: "absolute",
                Top: "3rem",
                Right: "3rem",
                ZIndex: "999"
            ),
            background: new ColorStyleV2(Value: "#11131FEE"),
            border: new BorderStyleV2(
                Color: new ColorStyleV2(Value: "#9146FF"),
                Width: "1px",
                Style: "solid",
                Radius: "0.75rem"
            ),
            shadow: new ShadowStyleV2(
                Enabled: true,
                Color: new ColorStyleV2(Value: "#00000080"),
                Y: "0.75rem",
                Blur: "2rem",
                Inset: false
            )
        );

    // JustifyContent space-between pushes the question to the left edge and the timer to the
    // right. AlignItems flex-start keeps the timer at the top when a long question wraps onto
    // several lines.
    private static ContainerElementStyleV2 CreateHeader() =>
        StyleElementDefaultsV2.ContainerElement(
            node: StyleElementDefaultsV2.Node("poll.header", "Header", "container"),
            style: StyleElementDefaultsV2.Container(
                new LayoutStyleV2(
                    Display: "flex",
                    Gap: "1rem",
                    JustifyContent: "space-between",
                    AlignItems: "flex-start"
                )
            )
        );

    // No color argument is passed here, unlike TotalVotes and Percentage, so the question's color
    // is whatever Text supplies by default.
    private static TextStyleV2 CreateTitle() =>
        StyleElementDefaultsV2.Text(
            node: StyleElementDefaultsV2.Node("poll.header.title", "Question", "text"),
            fontWeight: "800",
            fontSize: "1rem",
            textAlign: "left",
            lineHeight: "1.25rem"
        );

    // Node ids follow a dotted parent.child path, so the timer text id must stay nested under
    // poll.header.timer.
    private static TextElementStyleV2 CreateTimer() =>
        StyleElementDefaultsV2.TextElement(
            node: StyleElementDefaultsV2.Node("poll.header.timer", "Time Remaining", "container"),
            text: StyleElementDefaultsV2.Text(
                node: StyleElementDefaultsV2.Node("poll.header.timer.text", "Timer Text", "text"),
                fontWeight: "800",
                fontSize: "0.75rem",
                textAlign: "center",
                lineHeight: "1rem"
            ),
            container: StyleElementDefaultsV2.Container(
                layout: new LayoutStyleV2(padding: "0.375rem 0.625rem"),
                sizing: new SizingStyleV2(minWidth: "3rem"),
                background: new ColorStyleV2(color: "#9146FF"),
                border: new BorderStyleV2(
                    Color: new ColorStyleV2(Value: "transparent"),
                    Radius: "999px"
                )
            )
        );

    // A column with 0.75rem gaps, so options stack vertically with even spacing between them.
    private static ContainerElementStyleV2 CreateChoices() =>
        StyleElementDefaultsV2.ContainerElement(
            node: StyleElementDefaultsV2.Node("poll.choices", "Choices", "container", 1),
            style: StyleElementDefaultsV2.Container(
                new LayoutStyleV2(
                    Display: "flex",
                    FlexDirection: "column",
                    Gap: "0.75rem"
                )
            )
        );

    // The three-value CSS padding "0.125rem 0 0" sets only a 0.125rem top gap and leaves the sides
    // and bottom at 0. The grey #B7BAC8 and the right alignment set the count apart from the white
    // question text.
    private static TextElementStyleV2 CreateTotalVotes() =>
        StyleElementDefaultsV2.TextElement(
            node: StyleElementDefaultsV2.Node("poll.total", "Total Votes", "container", 2),
            text: StyleElementDefaultsV2.Text(
                node: StyleElementDefaultsV2.Node("poll.total.text", "Total Votes Text", "text"),
                color: new ColorStyleV2(Value: "#B7BAC8"),
                fontWeight: "600",
                fontSize: "0.7rem",
                textAlign: "right",
                lineHeight: "1rem"
            ),
            container: StyleElementDefaultsV2.Container(
                new LayoutStyleV2(padding: "0.125rem 0 0")
            )
        );
}

/// <summary>
/// Per-choice styling, applied to every option in the poll.
/// </summary>
public class TwitchPollChoiceStyleV2
{
    /// <summary>
    /// Uses the same "_node" key as TwitchPollV2.Node, so a serialized choice stores its metadata
    /// under the same name as the rest of the tree.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } =
        StyleElementDefaultsV2.Node("poll.choice", "Choice", "container");
    /// <summary>
    /// Stacks the summary row above the vote track with a 0.375rem gap.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(
        new LayoutStyleV2(
            Display: "flex",
            FlexDirection: "column",
            Gap: "0.375rem"
        )
    );

    /// <summary>
    /// Baseline alignment keeps the label and the percentage on one text line even though their
    /// weights differ (700 versus 800). space-between pushes the percentage to the far right.
    /// </summary>
    public ContainerElementStyleV2 Summary { get; set; } =
        StyleElementDefaultsV2.ContainerElement(
            node: StyleElementDefaultsV2.Node("poll.choice.summary", "Choice Summary", "container"),
            style: StyleElementDefaultsV2.Container(
                new LayoutStyleV2(
                    Display: "flex",
                    Gap: "0.75rem",
                    JustifyContent: "space-between",
                    AlignItems: "baseline"
                )
            )
        );

    /// <summary>
    /// Left-aligned at 0.8rem so it matches the percentage in size and the two read as one row.
    /// </summary>
    public TextStyleV2 Label { get; set; } =
        StyleElementDefaultsV2.Text(
            node: StyleElementDefaultsV2.Node("poll.choice.label", "Choice Label", "text"),
            fontWeight: "700",
            fontSize: "0.8rem",
            textAlign: "left",
            lineHeight: "1rem"
        );

    /// <summary>
    /// The light purple #D8C8FF echoes the #9146FF accent while staying readable on the dark
    /// background.
    /// </summary>
    public TextStyleV2 Percentage { get; set; } =
        StyleElementDefaultsV2.Text(
            node: StyleElementDefaultsV2.Node("poll.choice.percentage", "Vote Percentage", "text"),
            color: new ColorStyleV2(Value: "#D8C8FF"),
            fontWeight: "800",
            fontSize: "0.8rem",
            textAlign: "right",
            lineHeight: "1rem"
        );

    /// <summary>
    /// The track is the full-width 0.5rem groove; Fill sits inside it.
    /// </summary>
    public ContainerElementStyleV2 Track { get; set; } =
        StyleElementDefaultsV2.ContainerElement(
            node: StyleElementDefaultsV2.Node("poll.choice.track", "Vote Track", "container", 1),
            style: StyleElementDefaultsV2.Container(
                sizing: new SizingStyleV2(Width: "100%", Height: "0.5rem"),
                background: new ColorStyleV2(Value: "#FFFFFF1F"),
                border: new BorderStyleV2(
                    Color: new ColorStyleV2(Value: "transparent"),
                    Radius: "999px"
                )
            )
        );

    /// <summary>
    /// Width and Height of 100% make the default fill cover the whole track; nothing in this class
    /// scales it to a choice's share of the votes. The matching 999px radius keeps the fill's ends
    /// as round as the track's.
    /// </summary>
    public ContainerElementStyleV2 Fill { get; set; } =
        StyleElementDefaultsV2.ContainerElement(
            node: StyleElementDefaultsV2.Node("poll.choice.fill", "Vote Fill", "container"),
            style: StyleElementDefaultsV2.Container(
                sizing: new SizingStyleV2(Width: "100%", Height: "100%"),
                background: new ColorStyleV2(Value: "#9146FF"),
                border: new BorderStyleV2(
                    Color: new ColorStyleV2(Value: "transparent"),
                    Radius: "999px"
                )
            )
        );
}
