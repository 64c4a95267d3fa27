/*
 * Defines the style variant for the rune display graph: a blue and a red team style, a global
 * position, outer and middle layouts, and a background colour. The parameterless constructor fills
 * in the defaults. UpdateFileVersion brings older saved files up to 2.1 by copying from a fresh
 * default instance or by setting the position. Team styles nest perk row styles that extend
 * LayoutStyle with a background colour.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir= "ingame", MinimumFeature = Feature.None, TypeIdentifier="Runedisplay", Category="Graphs", Format = StyleVariantFormat.Raw)]
[ConfigFileVersion("2.1")]
public class RuneDisplayStyle : IStyleVariant
{
    public RuneDisplayTeamStyle RedTeamStyle { get; set; }
    public RuneDisplayTeamStyle BlueTeamStyle { get; set; }
    public GlobalPosition Position { get; set; }
    public LayoutStyle Layout { get; set; }
    public LayoutStyle MiddleLayout { get; set; }
    public ColorStyle Background { get; set; }

    public Version FileVersion { get; set; } = new Version(2, 1);
    
    public void UpdateFileVersion(Version previous)
    {
        // Files older than 2.0 take every styled property and FileVersion from a new default
        // instance, but keep their own Position. For previous 1.5 both blocks run, so Position is
        // also replaced below.
        if (previous < new Version(2, 0))
        {
            // Reset default configuration
            var com = new RuneDisplayStyle();
            RedTeamStyle = com.RedTeamStyle;
            BlueTeamStyle = com.BlueTeamStyle;
            Layout = com.Layout;
            MiddleLayout = com.MiddleLayout;
            Background = com.Background;
            FileVersion = com.FileVersion;
        }

        // Applies to anything below 2.1, including files already reset above. For previous 2.0
        // this is the only change made.
        if (previous < new Version(2, 1))
        {
            Position = new GlobalPosition { ContentAlign = ContentAlign.BottomCenter, OffsetX = "0px", OffsetY = "0px" };
        }
    }
    public RuneDisplayStyle()
    {
        // The blue and red defaults are identical. Positional arguments follow the order
        // RuneDisplayPerkStyle forwards to LayoutStyle: padding, margin, border, height, width,
        // align. The top perk gets a -40% top margin.
        this.BlueTeamStyle = new RuneDisplayTeamStyle(
            ChampionImageLayout: new LayoutStyle("", "10% 0% 0% 0%", new BorderStyle("", "", "", ""), "50%", "80%", ""),
            FirstPerkRowLayout: new RuneDisplayPerkStyle("", "2% 0% 0% 0%", new BorderStyle("", "", "", ""), "10%", "90%", "", "#00000000"),
            SecondPerkRowLayout: new RuneDisplayPerkStyle("", "5% 0% 0% 0%", new BorderStyle("", "", "", ""), "10%", "90%", "", "#00000000"),
            ThirdPerkRowLayout: new RuneDisplayPerkStyle("", "", new BorderStyle("", "", "", ""), "10%", "90%", "", "#00000000"),
            TopPerkStyle: new RuneDisplayPerkStyle("", "-40% 0% 0% 0%", new BorderStyle("0px", "", "", "100%"), "20%", "45%", "", "#000000"));
        
        this.RedTeamStyle = new RuneDisplayTeamStyle(
            ChampionImageLayout: new LayoutStyle("", "10% 0% 0% 0%", new BorderStyle("", "", "", ""), "50%", "80%", ""),
            FirstPerkRowLayout: new RuneDisplayPerkStyle("", "2% 0% 0% 0%", new BorderStyle("", "", "", ""), "10%", "90%", "", "#00000000"),
            SecondPerkRowLayout: new RuneDisplayPerkStyle("", "5% 0% 0% 0%", new BorderStyle("", "", "", ""), "10%", "90%", "", "#00000000"),
            ThirdPerkRowLayout: new RuneDisplayPerkStyle("", "", new BorderStyle("", "", "", ""), "10%", "90%", "", "#00000000"),
            TopPerkStyle: new RuneDisplayPerkStyle("", "-40% 0% 0% 0%", new BorderStyle("0px", "", "", "100%"), "20%", "45%", "", "#000000"));
    
        this.Position = new GlobalPosition { ContentAlign = ContentAlign.BottomCenter, OffsetX = "0px", OffsetY = "0px" };
        // Padding "0% 5% 0% 5%", height 23.2vh and width 69.7vw, with centred alignment, using the
        // same argument order.
        this.Layout = new LayoutStyle("0% 5% 0% 5%", "", new BorderStyle("", "", "", ""), "23.2vh", "69.7vw", "center"); 
        this.MiddleLayout = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "", "5%", "");
        this.Background = new ColorStyle("#000000");
    }

    /// <summary>
    /// Takes every styled property from the caller. FileVersion is not assigned here, so it keeps
    /// its 2.1 initializer.
    /// </summary>
    public RuneDisplayStyle(RuneDisplayTeamStyle redTeamStyle, RuneDisplayTeamStyle blueTeamStyle, GlobalPosition position, LayoutStyle layout, LayoutStyle middleLayout, ColorStyle background)
    {
        RedTeamStyle = redTeamStyle;
        BlueTeamStyle = blueTeamStyle;
        Position = position;
        Layout = layout;
        MiddleLayout = middleLayout;
        Background = background;
    }
}

public class RuneDisplayTeamStyle(LayoutStyle ChampionImageLayout, RuneDisplayPerkStyle FirstPerkRowLayout, RuneDisplayPerkStyle SecondPerkRowLayout, RuneDisplayPerkStyle ThirdPerkRowLayout, RuneDisplayPerkStyle TopPerkStyle)
{
    public LayoutStyle ChampionImageLayout { get; set; } = ChampionImageLayout;
    public RuneDisplayPerkStyle FirstPerkRowLayout { get; set; } = FirstPerkRowLayout;
    public RuneDisplayPerkStyle SecondPerkRowLayout { get; set; } = SecondPerkRowLayout;
    public RuneDisplayPerkStyle ThirdPerkRowLayout { get; set; } = ThirdPerkRowLayout;
    public RuneDisplayPerkStyle TopPerkStyle { get; set; } = TopPerkStyle;
}

/// <summary>
/// Forwards the first six arguments to LayoutStyle and keeps the colour as its own Background
/// property.
/// </summary>
public class RuneDisplayPerkStyle(string Padding, string Margin, BorderStyle Border, string Height, string Width, string Align, ColorStyle Background) : LayoutStyle(Padding, Margin, Border, Height, Width, Align)
{ 
    public ColorStyle Background { get; set; } = Background;
}
