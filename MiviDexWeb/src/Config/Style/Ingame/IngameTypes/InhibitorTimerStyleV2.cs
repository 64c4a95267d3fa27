namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

using System.Text.Json.Serialization;

using Common.Config;
using Common.Style;
using Common.Style.Attributes;
using Common.Style.Shared;

/// <summary>
/// Describes the layout for inhibitor timers.
/// </summary>
[StyleVariant(OutDir = "ingame", TypeIdentifier = "InhibitorV2", Category = "Global")]
[StyleEditorV2("Inhibitor Timer", new[] { "Inhibitor", "InhibitorDual", "InhibitorSingle" }, ReleaseReady = true)]
[ConfigFileVersion("2.0")]
public class InhibitorTimerStyleV2 : IStyleVariant
{
    /// <inheritdoc />
    public void UpdateFileVersion(Version? previous)
    {
    }

    /// <summary>
    /// A node description that helps people understand the style editor better.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("inhibitor", "Inhibitor Timer", "container");

    /// <summary>
    /// Gets or sets the root container.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(
        layout: new LayoutStyleV2(display: "flex", flexDirection: "column", gap: "var(--lb-space-2)"),
        sizing: new SizingStyleV2(width: "306px", height: "132px"),
        position: new PositionTransformStyleV2(position: "absolute", left: "7.4375rem", top: "0px"),
        background: new ColorStyleV2("var(--lb-color-shark)"),
        animation: new AnimationStyleV2(
            new AnimationDirectionStyleV2(
                true,
                "slide",
                "left",
                "var(--lb-duration-slow)",
                "0s",
                "var(--lb-easing-enter)",
                "2rem",
                "",
                "",
                "0.001",
                "",
                ""),
            new AnimationDirectionStyleV2(
                true,
                "slide",
                "left",
                "var(--lb-duration-normal)",
                "0s",
                "var(--lb-easing-exit)",
                "1.25rem",
                "",
                "",
                "0.001",
                "",
                "")));

    /// <summary>
    /// Gets or sets the shared team panel.
    /// </summary>
    public ContainerElementStyleV2 TeamPanel { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("inhibitor.team", "Team Panel", "container"),
        StyleElementDefaultsV2.Container(
            layout: new LayoutStyleV2(display: "flex", alignItems: "stretch"),
            sizing: new SizingStyleV2("100%", "", "", "", "0px", ""),
            background: new ColorStyleV2("var(--lb-overlay-surface-base)"),
            border: new BorderStyleV2(
                color: new ColorStyleV2("var(--lb-overlay-border-subtle)"),
                thickness: "1px",
                style: "solid",
                radius: "0 var(--lb-radius-sm) var(--lb-radius-sm) 0")));

    /// <summary>
    /// Gets or sets the team header containing the inhibitor icon.
    /// </summary>
    public ContainerElementStyleV2 TeamHeader { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("inhibitor.team.header", "Team Header", "container"),
        StyleElementDefaultsV2.Container(
            layout: new LayoutStyleV2(
                display: "flex",
                flexDirection: "column",
                gap: "var(--lb-space-1)",
                justifyContent: "center",
                alignItems: "center",
                padding: "var(--lb-space-2)"),
            sizing: new SizingStyleV2(width: "4rem"),
            background: new ColorStyleV2("var(--lb-overlay-surface-strong)")));

    /// <summary>
    /// Gets or sets the inhibitor icon.
    /// </summary>
    public ImageElementStyleV2 InhibitorIcon { get; set; } = StyleElementDefaultsV2.ImageElement(
        StyleElementDefaultsV2.Node("inhibitor.team.icon", "Inhibitor Icon", "image"),
        StyleElementDefaultsV2.Image(
            StyleElementDefaultsV2.Node("inhibitor.team.icon.image", "Inhibitor Icon Image", "image"),
            new SizingStyleV2(width: "1.75rem", height: "1.75rem")));

    /// <summary>
    /// Gets or sets the team name.
    /// </summary>
    public TextElementStyleV2 TeamName { get; set; } = StyleElementDefaultsV2.TextElement(
        StyleElementDefaultsV2.Node("inhibitor.team.name", "Team Name", "text", 1),
        StyleElementDefaultsV2.Text(
            StyleElementDefaultsV2.Node("inhibitor.team.name.text", "Team Name Text", "text"),
            new ColorStyleV2("var(--lb-overlay-text-secondary)"),
            fontFamily: "var(--lb-font-display)",
            fontWeight: "var(--lb-font-weight-bold)",
            fontSize: "var(--lb-font-size-sm)",
            textAlign: "center",
            lineHeight: "var(--lb-line-height-tight)"));

    /// <summary>
    /// Gets or sets the lane timer list.
    /// </summary>
    public ContainerElementStyleV2 TimerList { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("inhibitor.timers", "Lane Timers", "container", 1),
        StyleElementDefaultsV2.Container(
            layout: new LayoutStyleV2(
                display: "flex",
                flexDirection: "column",
                gap: "var(--lb-space-2)",
                justifyContent: "space-evenly",
                padding: "var(--lb-space-2) var(--lb-space-4)"),
            sizing: new SizingStyleV2(width: "15rem")));

    /// <summary>
    /// Gets or sets the per-lane timer row.
    /// </summary>
    public ContainerElementStyleV2 TimerRow { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("inhibitor.timer", "Lane Timer", "container"),
        StyleElementDefaultsV2.Container(
            layout: new LayoutStyleV2(
                display: "grid",
                gridTemplateColumns: "1rem 1fr 2.75rem",
                gap: "var(--lb-space-3)",
                alignItems: "center"),
            sizing: new SizingStyleV2(width: "100%", height: "1rem")));

    /// <summary>
    /// Gets or sets the lane icon.
    /// </summary>
    public ImageElementStyleV2 LaneIcon { get; set; } = StyleElementDefaultsV2.ImageElement(
        StyleElementDefaultsV2.Node("inhibitor.timer.lane", "Lane Icon", "image"),
        StyleElementDefaultsV2.Image(
            StyleElementDefaultsV2.Node("inhibitor.timer.lane.image", "Lane Icon Image", "image"),
            new SizingStyleV2(width: "0.875rem", height: "0.875rem")));

    /// <summary>
    /// Gets or sets the progress track.
    /// </summary>
    public ContainerElementStyleV2 TimerTrack { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("inhibitor.timer.track", "Timer Track", "container"),
        StyleElementDefaultsV2.Container(
            sizing: new SizingStyleV2(width: "100%", height: "0.25rem"),
            background: new ColorStyleV2("var(--lb-overlay-surface-muted)"),
            border: new BorderStyleV2(
                color: new ColorStyleV2("var(--lb-overlay-border-subtle)"),
                thickness: "1px",
                style: "solid",
                radius: "var(--lb-radius-xs)")));

    /// <summary>
    /// Gets or sets the sweeping progress bar.
    /// </summary>
    public ContainerElementStyleV2 TimerFill { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("inhibitor.timer.fill", "Timer Progress", "container"),
        StyleElementDefaultsV2.Container(
            sizing: new SizingStyleV2(width: "100%", height: "100%"),
            background: new ColorStyleV2("var(--lb-overlay-team-neutral)"),
            border: new BorderStyleV2(
                color: new ColorStyleV2("transparent"),
                radius: "var(--lb-radius-xs)")));

    /// <summary>
    /// Gets or sets the remaining time text.
    /// </summary>
    public TextElementStyleV2 Time { get; set; } = StyleElementDefaultsV2.TextElement(
        StyleElementDefaultsV2.Node("inhibitor.timer.time", "Remaining Time", "text", 2),
        StyleElementDefaultsV2.Text(
            StyleElementDefaultsV2.Node("inhibitor.timer.time.text", "Remaining Time Text", "text"),
            new ColorStyleV2("var(--lb-overlay-text-primary)"),
            fontFamily: "var(--lb-font-numeric)",
            fontWeight: "var(--lb-font-weight-bold)",
            fontSize: "var(--lb-font-size-sm)",
            textAlign: "right",
            lineHeight: "1rem"));

    /// <inheritdoc />
    public Version FileVersion { get; set; } = new(2, 0);
}
