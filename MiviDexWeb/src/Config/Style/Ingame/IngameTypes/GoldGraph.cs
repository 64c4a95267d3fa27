/*
 * Defines an SCSS style variant for an in-game gold graph, holding its position, axis and title
 * text, background, grid line, layout and two line series, plus two small style holders for grid
 * and series lines. The parameterless constructor supplies the default look, and UpdateFileVersion
 * reuses those defaults when an older file is loaded.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = nameof(GoldGraph), Category = "Graphs", Format = StyleVariantFormat.Scss)]
[ConfigFileVersion("2.0")]
public class GoldGraph : IStyleVariant
{
    public System.Version FileVersion { get; set; } = new System.Version(2, 0);
    public GlobalPosition Position { get; set; }
    public TextStyle YAxis { get; set; }
    public TextStyle XAxis { get; set; }
    public TextStyle Title { get; set; }
    public ColorStyle Background { get; set; }
    public GridLineStyle GridLine { get; set; }
    public LayoutStyle Layout { get; set; }
    public LineStyle LeftLine { get; set; }
    public LineStyle RightLine { get; set; }

    /// <summary>
    /// A stored version of 2.0 or lower (for example 1.0 or 2.0, but not 2.1) replaces every style
    /// except Position with default values, so the loaded Position survives while FileVersion
    /// becomes 2.0.
    /// </summary>
    public void UpdateFileVersion(System.Version previous)
    {
        if (previous <= new System.Version(2, 0))
        {
            // A default-constructed instance is the source of the replacement values.
            var prev = new GoldGraph();

            LeftLine = prev.LeftLine;
            RightLine = prev.RightLine;
            YAxis = prev.YAxis;
            XAxis = prev.XAxis;
            Title = prev.Title;
            Background = prev.Background;
            GridLine = prev.GridLine;
            Layout = prev.Layout;
            FileVersion = prev.FileVersion;
        }
    }

    public GoldGraph()
    {
        Position = new(ContentAlign.Middle, "0px", "0px");
        YAxis = new("Arial", "400", "12px", color: "#ffffff");
        XAxis = new("Arial", "400", "12px", color: "#ffffff");
        Title = new("Arial", "700", "14px", color: "#ffffff");
        Background = new("#000000");
        GridLine = new("1px", "#ffffff");
        Layout = new("", "", new("", "", "", ""), "23.2%", "40%", "");
        // Each fill color repeats its line color with an extra alpha byte in eight-digit hex
        // notation, which gives a semi-transparent fill.
        LeftLine = new("#00A2E8", "#00A2E888");
        RightLine = new("#D13837", "#D1383788");
    }
    /// <summary>
    /// FileVersion is not assigned here, so it keeps its initializer value of 2.0.
    /// </summary>
    public GoldGraph(TextStyle yAxis, TextStyle xAxis, TextStyle title, ColorStyle background, GridLineStyle line, LayoutStyle layout, LineStyle leftLine, LineStyle rightLine, GlobalPosition position)
    {
        this.YAxis = yAxis;
        this.XAxis = xAxis;
        this.Title = title;
        this.Background = background;
        this.GridLine = line;
        this.Layout = layout;
        this.LeftLine = leftLine;
        this.RightLine = rightLine;
        this.Position = position;
    }
}

public class GridLineStyle
{
    /// <summary>
    /// The parameters share the property names, so this. is needed to reach the properties.
    /// </summary>
    public GridLineStyle(string LineWidth, ColorStyle LineColor)
    {
        this.LineWidth = LineWidth;
        this.LineColor = LineColor;
    }
    public string LineWidth { get; set; }
    public ColorStyle LineColor { get; set; }
}

public class LineStyle
{
    public LineStyle(ColorStyle lineColor, ColorStyle fillColor)
    {
        LineColor = lineColor;
        FillColor = fillColor;
    }
    public ColorStyle LineColor { get; set; }
    public ColorStyle FillColor { get; set; }
}
