/*
 * Root style variant for a Twitch prediction panel, described to the style tooling by attributes
 * that set its output directory, type identifier, category and editor title. Each property gets
 * its default tree from a private static factory. Outcome instead takes the initializers of
 * TwitchPredictionOutcomeStyleV2. Every default element is built through StyleElementDefaultsV2
 * and carries a node id beginning with "prediction". FileVersion starts at 2.0, the same value
 * named in the ConfigFileVersion attribute.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Ingame.Twitch;

[StyleVariant(
    OutDir = "ingame",
    TypeIdentifier = "TwitchPredictionV2",
    Category = "Twitch"
    )]
[StyleEditorV2("Twitch Prediction", ["TwitchPrediction"])]
[ConfigFileVersion("2.0")]
public class TwitchPredictionV2 : IStyleVariant
{
    [JsonPropertyName("_node")] public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("prediction", "Twitch Prediction", "container");
    public ContainerStyleV2 Container { get; set; } = CreateRootContainer();
    public ContainerElementStyleV2 Header { get; set; } = CreateHeader();
    public TextStyleV2 Title { get; set; } = CreateTitle();
    public TextElementStyleV2 Timer { get; set; } = CreateTimer();
    public ContainerElementStyleV2 Outcomes { get; set; } = CreateOutcomes();
    /// <summary>
    /// A new TwitchPredictionOutcomeStyleV2 fills in every outcome sub-element from its own
    /// property initializers.
    /// </summary>
    public TwitchPredictionOutcomeStyleV2 Outcome { get; set; } = new();
    /// <summary>
    /// The 2.0 here matches the "2.0" given to ConfigFileVersion on the class.
    /// </summary>
    public System.Version FileVersion { get; set; } = new System.Version(2, 0);

    public void UpdateFileVersion(System.Version previous)
    {
    }

    /// <summary>
    /// The panel is absolutely positioned 3rem from the left and top with zIndex 999. It is sized
    /// from "24rem" with a 20rem minimum width. Its near-opaque dark background ends in alpha EE.
    /// It has a 1px solid #9146FF border and a non-inset shadow offset 0.75rem down with a 2rem
    /// blur.
    /// </summary>
    private static ContainerStyleV2 CreateRootContainer() =>
        StyleElementDefaultsV2.Container(
            new LayoutStyleV2("flex", flexDirection: "column", gap: "1rem", padding: "1.25rem"),
            new SizingStyleV2("24rem", minWidth: "20rem"),
            new PositionTransformStyleV2("absolute", left: "3rem", top: "3rem", zIndex: "999"),
            new ColorStyleV2("#11131FEE"),
            new BorderStyleV2(new ColorStyleV2("#9146FF"), "1px", "solid", "0.75rem"),
            new ShadowStyleV2(
                true,
                new ColorStyleV2("#00000080"),
                offsetY: "0.75rem",
                blurRadius: "2rem",
                inset: false));

    /// <summary>
    /// Header lays out its children in a row, spread to both ends by space-between and aligned to
    /// their tops.
    /// </summary>
    private static ContainerElementStyleV2 CreateHeader() =>
        StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node("prediction.header", "Header"),
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2(
                    "flex",
                    gap: "1rem",
                    justifyContent: "space-between",
                    alignItems: "flex-start")));

    private static TextStyleV2 CreateTitle() =>
        StyleElementDefaultsV2.Text(
            StyleElementDefaultsV2.Node("prediction.header.title", "Question", "text"),
            fontWeight: "800",
            fontSize: "1rem",
            textAlign: "left",
            lineHeight: "1.25rem");

    /// <summary>
    /// Timer pairs its own node with a text style and a container. The container passes null where
    /// the root container passes a PositionTransformStyleV2. Its #9146FF background and 999px
    /// radius form a pill at least 3rem wide.
    /// </summary>
    private static TextElementStyleV2 CreateTimer() =>
        StyleElementDefaultsV2.TextElement(
            StyleElementDefaultsV2.Node("prediction.header.timer", "Time Remaining"),
            StyleElementDefaultsV2.Text(
                StyleElementDefaultsV2.Node("prediction.header.timer.text", "Timer Text", "text"),
                fontWeight: "800",
                fontSize: "0.75rem",
                textAlign: "center",
                lineHeight: "1rem"),
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2(padding: "0.375rem 0.625rem"),
                new SizingStyleV2(minWidth: "3rem"),
                null,
                new ColorStyleV2("#9146FF"),
                new BorderStyleV2(new ColorStyleV2("transparent"), borderRadius: "999px")));

    /// <summary>
    /// Outcomes stacks its children in a column 0.875rem apart. Like the outcome Track, its node
    /// call passes the extra argument 1.
    /// </summary>
    private static ContainerElementStyleV2 CreateOutcomes() =>
        StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node("prediction.outcomes", "Outcomes", "container", 1),
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2(
                    "flex",
                    flexDirection: "column",
                    gap: "0.875rem")));
}
