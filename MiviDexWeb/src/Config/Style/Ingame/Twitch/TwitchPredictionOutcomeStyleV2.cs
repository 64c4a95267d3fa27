/*
 * Default style tree for one prediction outcome. Every property starts with a default built
 * through StyleElementDefaultsV2. Each element carries a StyleNodeMeta whose dotted id begins with
 * "prediction.outcome". The container stacks its children in a column with a 0.375rem gap, and
 * each element can be replaced through its public setter.
 */
using MiviDex.Common.Style.Shared;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Ingame.Twitch;

public class TwitchPredictionOutcomeStyleV2
{
    /// <summary>
    /// The node metadata is serialized under the JSON name "_node" rather than "Node".
    /// </summary>
    [JsonPropertyName("_node")] public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("prediction.outcome", "Outcome");
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(
        new LayoutStyleV2(
            "flex",
            flexDirection: "column",
            gap: "0.375rem"));
    /// <summary>
    /// justifyContent space-between pushes the row's first and last children to opposite ends.
    /// Baseline alignment lines up their text even when the font weights differ.
    /// </summary>
    public ContainerElementStyleV2 Summary { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("prediction.outcome.summary", "Outcome Summary"),
        StyleElementDefaultsV2.Container(
            new LayoutStyleV2(
                "flex",
                gap: "0.75rem",
                justifyContent: "space-between",
                alignItems: "baseline")));
    public TextStyleV2 Label { get; set; } = StyleElementDefaultsV2.Text(
        StyleElementDefaultsV2.Node("prediction.outcome.label", "Outcome Label", "text"),
        fontWeight: "700",
        fontSize: "0.8rem",
        textAlign: "left",
        lineHeight: "1rem");
    /// <summary>
    /// Label and Percentage share a 0.8rem size and a 1rem line height. Label aligns left, and
    /// Percentage aligns right in a lighter tint.
    /// </summary>
    public TextStyleV2 Percentage { get; set; } = StyleElementDefaultsV2.Text(
        StyleElementDefaultsV2.Node("prediction.outcome.percentage", "Point Percentage", "text"),
        new ColorStyleV2("#D8C8FF"),
        fontWeight: "800",
        fontSize: "0.8rem",
        textAlign: "right",
        lineHeight: "1rem");
    /// <summary>
    /// The track is a 0.5rem strip. The trailing "1F" in "#FFFFFF1F" is alpha 0x1F, about 12%
    /// opacity. A 999px radius exceeds half the height, so both ends are fully rounded.
    /// </summary>
    public ContainerElementStyleV2 Track { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("prediction.outcome.track", "Point Track", "container", 1),
        StyleElementDefaultsV2.Container(
            sizing: new SizingStyleV2(width: "100%", height: "0.5rem"),
            color: new ColorStyleV2("#FFFFFF1F"),
            border: new BorderStyleV2(new ColorStyleV2("transparent"), borderRadius: "999px")));
    /// <summary>
    /// Fill takes 100% of its containing box in both directions. Its 999px radius gives it the same
    /// rounded ends as the track. The transparent border colour keeps the radius without drawing a
    /// visible edge.
    /// </summary>
    public ContainerElementStyleV2 Fill { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("prediction.outcome.fill", "Point Fill"),
        StyleElementDefaultsV2.Container(
            sizing: new SizingStyleV2(width: "100%", height: "100%"),
            color: new ColorStyleV2("#9146FF"),
            border: new BorderStyleV2(new ColorStyleV2("transparent"), borderRadius: "999px")));
    public TextStyleV2 Points { get; set; } = StyleElementDefaultsV2.Text(
        StyleElementDefaultsV2.Node("prediction.outcome.points", "Channel Points", "text", 2),
        new ColorStyleV2("#B7BAC8"),
        fontWeight: "600",
        fontSize: "0.7rem",
        textAlign: "right",
        lineHeight: "1rem");
}
