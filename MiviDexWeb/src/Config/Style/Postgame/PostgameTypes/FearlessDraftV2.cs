/*
 * Holds the fearless draft overlay style as three layout groups: the outer container, the lane
 * icon and the lane row. The parameterless constructor fills every group with fixed rem and pixel
 * defaults and black colors, while the other constructor takes all three ready-made.
 * UpdateFileVersion does nothing, so files with any stored version load unchanged.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using MiviDex.Common.Config;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes;


[StyleVariant(OutDir = "postgame", TypeIdentifier = "FearlessDraft", Category = "Draft", Format = StyleVariantFormat.React, Uri = "/fearlessbans")]
public class FearlessDraftStyle : IStyleVariant
{
    public LayoutStyle Container { get; set; }
    public LaneIconStyle LaneIconStyle { get; set; }
    public LaneRowLayoutStyle LaneRowLayoutStyle { get; set; }
    
    public Version FileVersion { get; set; } = new Version(1, 0);
    public void UpdateFileVersion(Version previous)
    {
    }
    
    public FearlessDraftStyle()
    {
        Container = new LayoutStyle("0px", "0px", new BorderStyle(),"auto","100%",string.Empty);
        // The four-value spacing string sets only the right side to 1rem. The color is passed as a
        // plain hex string, which compiles only through a conversion from string to ColorStyle.
        LaneIconStyle = new LaneIconStyle(new LayoutStyle("0px","0rem 1rem 0rem 0rem", new BorderStyle(),"2.5rem","2.5rem", string.Empty),"#000000");
        LaneRowLayoutStyle = new LaneRowLayoutStyle(new LayoutStyle("0px", "0px", new BorderStyle(),"2.5rem","2.5rem",string.Empty),"0.05rem", "0.05rem", "#000000");
    }
    
    public FearlessDraftStyle(
        LayoutStyle container,
        LaneIconStyle laneIconStyle,
        LaneRowLayoutStyle laneRowLayoutStyle
        )
    {
        this.Container = container;
        this.LaneIconStyle = laneIconStyle;
        this.LaneRowLayoutStyle = laneRowLayoutStyle;
    }
} 

/// <summary>
/// It has no parameterless constructor, so deserializing it depends on binding JSON values to the
/// constructor parameters.
/// </summary>
public class LaneIconStyle
{
    public LayoutStyle LayoutStyle { get; set; }
    public ColorStyle FillColor { get; set; }
    
    public LaneIconStyle(LayoutStyle layoutStyle, ColorStyle fillColor)
    {
        this.LayoutStyle = layoutStyle;
        this.FillColor = fillColor;
    }
}

public class LaneRowLayoutStyle
{
    public LayoutStyle LayoutStyle { get; set; }
    public string GapX { get; set; }
    public string GapY { get; set; }
    public ColorStyle Background { get; set; }
    
    public LaneRowLayoutStyle(LayoutStyle layoutStyle, string gapX, string gapY, ColorStyle background)
    {
        this.LayoutStyle = layoutStyle;
        this.GapX = gapX;
        this.GapY = gapY;
        this.Background = background;
    }
}
