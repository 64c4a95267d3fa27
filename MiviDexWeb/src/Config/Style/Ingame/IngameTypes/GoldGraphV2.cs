/*
 * Defines the gold graph overlay style variant as a tree of default style nodes. A root container
 * is pinned to the top of the screen, with a fixed-height header row of four text labels above a
 * plot area. The plot holds the axis, the grid, two team series, objective markers and teamfight
 * bands. Each default comes from a static factory or an inline initializer, so every new
 * GoldGraphV2 starts with fresh objects built by StyleElementDefaultsV2. Node ids are dot paths
 * under "goldGraph", and nested text nodes add ".text". UpdateFileVersion builds a fresh instance
 * and copies from it the defaults that older files lack.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using MiviDex.Common.Config;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "GoldGraphV2", Format = StyleVariantFormat.Json, Category = "Graphs")]
[StyleEditorV2("Gold Graph", ["GoldGraph"], ReleaseReady = true)]
[ConfigFileVersion("1.1")]
public class GoldGraphV2 : IStyleVariant
{
    /// <summary>
    /// The var() fallback uses --lb-side-blue when that custom property is defined and
    /// --lb-overlay-team-blue otherwise; the blue header label and the blue series line share this
    /// value.
    /// </summary>
    private const string BlueAccent = "var(--lb-side-blue, var(--lb-overlay-team-blue))";
    /// <summary>
    /// Same fallback pattern for the red side, shared by the red header label and the red series
    /// line.
    /// </summary>
    private const string RedAccent = "var(--lb-side-red, var(--lb-overlay-team-red))";
    /// <summary>
    /// The plot height in CreatePlot subtracts the same 2.6rem as a literal, so if this changes
    /// without that calc, the header and plot no longer fill the root exactly.
    /// </summary>
    private const string HeaderHeight = "2.6rem";

    /// <summary>
    /// These four flags and CustomCss have no initializer, so a new instance has every flag false
    /// and CustomCss null.
    /// </summary>
    public bool ExtendToSide { get; set; }
    public bool ShowPreviousGames { get; set; }
    public bool ShowEvents { get; set; }
    public bool ShowTeamfights { get; set; }
    public string CustomCss { get; set; }

    /// <summary>
    /// Migrates a loaded file. Anything at 1.1 or newer returns untouched. For older files,
    /// EventMarkers, TeamfightBands and FileVersion are taken from a new default instance, and
    /// every other property keeps its loaded value. Example: previous 1.0 is below 1.1, so both
    /// plot styles get their defaults and FileVersion becomes 1.1.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {
        if (previous >= new Version(1, 1))
        {
            return;
        }

        // A whole new instance gives exactly the defaults that the property initializers below
        // produce.
        var defaults = new GoldGraphV2();
        EventMarkers = defaults.EventMarkers;
        TeamfightBands = defaults.TeamfightBands;
        FileVersion = defaults.FileVersion;
    }

    /// <summary>
    /// Root box of 43vw by 23.2vh at top 0; left 50% with translateX -50% centres it horizontally
    /// whatever its width.
    /// </summary>
    private static ContainerStyleV2 CreateRootContainer()
    {
        // The first direction uses the slow duration with the enter easing, and the second the
        // normal duration with the exit easing; both slide downward over 100%.
        var animation = new AnimationStyleV2(
            new AnimationDirectionStyleV2(Enabled: true, "slide", "down", "var(--lb-duration-slow)", "0s", "var(--lb-easing-enter)", "100%"),
            new AnimationDirectionStyleV2(Enabled: true, "slide", "down", "var(--lb-duration-normal)", "0s", "var(--lb-easing-exit)", "100%"));

        return StyleElementDefaultsV2.Container(
            new LayoutStyleV2("flex", "column", gap: "0px"),
            new SizingStyleV2(width: "43vw", height: "23.2vh"),
            new PositionTransformStyleV2(position: "absolute", top: "0px", left: "50%", translateX: "-50%"),
            new ColorStyleV2("var(--lb-overlay-surface-strong)"),
            new BorderStyleV2(new ColorStyleV2("var(--lb-overlay-border-strong)"), "1px 1px 0px", "solid", "var(--lb-overlay-radius-top)"),
            new ShadowStyleV2(true, new ColorStyleV2("#000000A3"), OffsetY: "-0.25rem", Blur: "1.5rem", Inset: false),
            animation);
    }

    /// <summary>
    /// Header row with height HeaderHeight, laid out as a four-column grid: the two outer columns
    /// share the spare width equally and the two middle ones size to their content. A 1px bottom
    /// rule separates it from the plot.
    /// </summary>
    private static ContainerElementStyleV2 CreateHeader()
    {
        return StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node("goldGraph.header", "Result Header", "container", 0),
            StyleElementDefaultsV2.Container(
                new LayoutStyleV2("grid", GridTemplateColumns: "1fr auto auto 1fr", Gap: "0.6rem", AlignItems: "center", Padding: "0 0.85rem"),
                new SizingStyleV2(Width: "100%", Height: HeaderHeight),
                background: new ColorStyleV2("var(--lb-overlay-surface-base)"),
                border: new BorderStyleV2(new ColorStyleV2("var(--lb-overlay-border-subtle)"), "0 0 1px 0", "solid", "0px")));
    }

    /// <summary>
    /// Builds a header text element whose container id is goldGraph.header.{id} and whose text id
    /// adds ".text". Example: id "blueTeam" with label "Blue Team" yields goldGraph.header.blueTeam
    /// and goldGraph.header.blueTeam.text, with the inner label "Blue Team Text".
    /// </summary>
    private static TextElementStyleV2 CreateTeamLabel(string id, string label, string color, string alignment, int order)
    {
        var node = StyleElementDefaultsV2.Node($"goldGraph.header.{id}", label, "container", order);
        return StyleElementDefaultsV2.TextElement(
            node,
            StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node($"goldGraph.header.{id}.text", $"{label} Text", "text", 0), new ColorStyleV2(color), fontWeight: "800", fontSize: "0.8rem", textAlign: alignment),
            StyleElementDefaultsV2.Container(sizing: new SizingStyleV2(width: "100%")));
    }

    private static TextElementStyleV2 CreateTitle()
    {
        var node = StyleElementDefaultsV2.Node("goldGraph.header.title", "Metric Label", "container", 1);
        return StyleElementDefaultsV2.TextElement(
            node,
            StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node("goldGraph.header.title.text", "Metric Label Text", "text", 0), new ColorStyleV2("var(--lb-overlay-text-secondary)"), fontWeight: "700", fontSize: "0.6875rem", textAlign: "right"));
    }

    private static TextElementStyleV2 CreateDifference()
    {
        var node = StyleElementDefaultsV2.Node("goldGraph.header.difference", "Current Difference", "container", 2);
        return StyleElementDefaultsV2.TextElement(
            node,
            StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node("goldGraph.header.difference.text", "Difference Text", "text", 0), new ColorStyleV2("var(--lb-overlay-text-primary)"), fontWeight: "800", fontSize: "1.15rem", textAlign: "left"));
    }

    /// <summary>
    /// The plot has order 1 against the header's 0 and takes the root height minus 2.6rem; with the
    /// root at 23.2vh, the plot gets 23.2vh minus 2.6rem.
    /// </summary>
    private static ContainerElementStyleV2 CreatePlot()
    {
        return StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node("goldGraph.plot", "Graph Plot", "container", 1),
            StyleElementDefaultsV2.Container(
                sizing: new SizingStyleV2(Width: "100%", Height: "calc(100% - 2.6rem)"),
                background: new ColorStyleV2("var(--lb-overlay-surface-base)")));
    }

    /// <summary>
    /// Serialized under the "_node" key, as in every style class in this file.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("goldGraph", "Gold Graph", "container", 0);

    public ContainerStyleV2 Container { get; set; } = CreateRootContainer();

    public ContainerElementStyleV2 Header { get; set; } = CreateHeader();
    /// <summary>
    /// The order arguments run 0 to 3 across BlueTeam, Title, Difference and RedTeam, four entries
    /// for the four header grid columns. The blue label is left-aligned and the red one
    /// right-aligned.
    /// </summary>
    public TextElementStyleV2 BlueTeam { get; set; } = CreateTeamLabel("blueTeam", "Blue Team", BlueAccent, "left", 0);
    public TextElementStyleV2 Title { get; set; } = CreateTitle();
    public TextElementStyleV2 Difference { get; set; } = CreateDifference();
    public TextElementStyleV2 RedTeam { get; set; } = CreateTeamLabel("redTeam", "Red Team", RedAccent, "right", 3);

    public ContainerElementStyleV2 Plot { get; set; } = CreatePlot();
    public TextStyleV2 Axis { get; set; } = StyleElementDefaultsV2.Text(
        StyleElementDefaultsV2.Node("goldGraph.plot.axis", "Axis Labels", "text", 0),
        new ColorStyleV2("var(--lb-overlay-text-muted)"),
        fontWeight: "700",
        fontSize: "0.6875rem");
    /// <summary>
    /// Grid lines are 1px with a dash length of "4"; sizes are kept as strings, not numbers.
    /// </summary>
    public GoldGraphGridStyleV2 Grid { get; set; } = new(StyleElementDefaultsV2.Node("goldGraph.plot.grid", "Grid Lines", "container", 0), new ColorStyleV2("var(--lb-overlay-border-subtle)"), "1px", "4");
    public GoldGraphSeriesStyleV2 BlueSeries { get; set; } = new(StyleElementDefaultsV2.Node("goldGraph.plot.blueSeries", "Blue Gold Lead", "container", 0), new ColorStyleV2(BlueAccent), new ColorStyleV2("var(--lb-overlay-team-blue-soft)"), "1.5px");
    public GoldGraphSeriesStyleV2 RedSeries { get; set; } = new(StyleElementDefaultsV2.Node("goldGraph.plot.redSeries", "Red Gold Lead", "container", 0), new ColorStyleV2(RedAccent), new ColorStyleV2("var(--lb-overlay-team-red-soft)"), "1.5px");
    /// <summary>
    /// Markers default to a "3 3" dash and 1.125rem icons; ColorByTeam is set on the class and
    /// starts true.
    /// </summary>
    public GoldGraphEventMarkerStyleV2 EventMarkers { get; set; } = new(StyleElementDefaultsV2.Node("goldGraph.plot.eventMarkers", "Objective Markers", "container", 0), new ColorStyleV2("var(--lb-overlay-border-strong)"), "1px", "3 3", "1.125rem");
    /// <summary>
    /// Bands use a fill opacity of "0.14" held as a string and carry their own centred score text
    /// node; ColorByWinner and ShowKillScore start true.
    /// </summary>
    public GoldGraphTeamfightStyleV2 TeamfightBands { get; set; } = new(
        StyleElementDefaultsV2.Node("goldGraph.plot.teamfightBands", "Teamfight Bands", "container", 0),
        new ColorStyleV2("var(--lb-overlay-text-muted)"),
        new ColorStyleV2("var(--lb-overlay-border-strong)"),
        "0.14",
        StyleElementDefaultsV2.Text(StyleElementDefaultsV2.Node("goldGraph.plot.teamfightBands.text", "Teamfight Score", "text", 0), new ColorStyleV2("var(--lb-overlay-text-secondary)"), fontWeight: "800", fontSize: "0.625rem", textAlign: "center"));

    /// <summary>
    /// Matches the ConfigFileVersion attribute; UpdateFileVersion compares against this same 1.1.
    /// </summary>
    public Version FileVersion { get; set; } = new(1, 1);
}

/// <summary>
/// Primary-constructor parameters seed settable properties, so each value can still be replaced
/// after construction.
/// </summary>
public class GoldGraphGridStyleV2(StyleNodeMeta node, ColorStyleV2 color, string lineWidth, string dashLength)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ColorStyleV2 Color { get; set; } = color;
    public string LineWidth { get; set; } = lineWidth;
    public string DashLength { get; set; } = dashLength;
}

public class GoldGraphSeriesStyleV2(StyleNodeMeta node, ColorStyleV2 lineColor, ColorStyleV2 fillColor, string lineWidth)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ColorStyleV2 LineColor { get; set; } = lineColor;
    public ColorStyleV2 FillColor { get; set; } = fillColor;
    public string LineWidth { get; set; } = lineWidth;
}

public class GoldGraphEventMarkerStyleV2(StyleNodeMeta node, ColorStyleV2 color, string lineWidth, string dashLength, string iconSize)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ColorStyleV2 Color { get; set; } = color;
    public string LineWidth { get; set; } = lineWidth;
    public string DashLength { get; set; } = dashLength;
    public string IconSize { get; set; } = iconSize;
    /// <summary>
    /// Set on the property rather than through the constructor, so callers cannot pass it in and it
    /// always starts true.
    /// </summary>
    public bool ColorByTeam { get; set; } = true;
}

public class GoldGraphTeamfightStyleV2(StyleNodeMeta node, ColorStyleV2 color, ColorStyleV2 borderColor, string fillOpacity, TextStyleV2 text)
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = node;
    public ColorStyleV2 Color { get; set; } = color;
    public ColorStyleV2 BorderColor { get; set; } = borderColor;
    public string FillOpacity { get; set; } = fillOpacity;
    public TextStyleV2 Text { get; set; } = text;
    /// <summary>
    /// Both flags default to true outside the constructor, like ColorByTeam on the marker style.
    /// </summary>
    public bool ColorByWinner { get; set; } = true;
    public bool ShowKillScore { get; set; } = true;
}
