/*
 * Holds default styling for the baron and dragon spawn timer overlays. Each is a SpawnTimer
 * pairing an icon container style, an info container style with layout and text, and a mirror
 * flag. The parameterless constructor builds both defaults, and UpdateFileVersion reuses it to
 * reset files older than 2.0.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "SpawnTimer", Category = "Global")]
[ConfigFileVersion("2.0")]
public class SpawnTimerStyle: IStyleVariant
{
    public SpawnTimer Baron { get; set; }

    public SpawnTimer Dragon { get; set; }
    public Version FileVersion { get; set;  } = new Version(2, 0);

    /// <summary>
    /// Dragon and Baron get identical sizes, colors and Arial text; only the final mirror flag
    /// differs, true for Dragon and false for Baron.
    /// </summary>
    public SpawnTimerStyle()
    {
        Dragon = new SpawnTimer(new SpawnTimerIconContainerStyle(new ImageStyle("10px", "0px", new BorderStyle("", "", "", ""), "4rem", "4rem"), "#000000ee"), new SpawnTimerInfoContainerStyle(new LayoutStyle("0px", "0px", new BorderStyle("", "", "", ""), "4rem", "6rem"), new TextStyle("Arial", "400", "1.25rem", "center", "#FFFFFF"), "#000000ee"),true);
        Baron = new SpawnTimer(new SpawnTimerIconContainerStyle(new ImageStyle("10px", "0px", new BorderStyle("", "", "", ""), "4rem", "4rem"), "#000000ee"), new SpawnTimerInfoContainerStyle(new LayoutStyle("0px", "0px", new BorderStyle("", "", "", ""), "4rem", "6rem"), new TextStyle("Arial", "400", "1.25rem", "center", "#FFFFFF"), "#000000ee"),false);
    }
    
    /// <summary>
    /// Stores the given timers as they are, with no defaults filled in for null arguments.
    /// </summary>
    public SpawnTimerStyle(SpawnTimer dragon, SpawnTimer baron)
    {
        Baron = baron;
        Dragon = dragon;
    }

    /// <summary>
    /// Only files below 2.0 are touched. For a 1.x file both timers are replaced with fresh
    /// defaults, while 2.0 or later keeps the loaded values.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {
        if (previous < new Version(2, 0))
        {
            var def = new SpawnTimerStyle();
            Baron = def.Baron;
            Dragon = def.Dragon;   
        }
    }
}


public class SpawnTimerIconContainerStyle
{
    public ImageStyle Icon { get; set; }
    public ColorStyle Background { get; set; }

    public SpawnTimerIconContainerStyle(ImageStyle icon, ColorStyle background)
    {
        Icon = icon;
        Background = background;
    }
}


public class SpawnTimerInfoContainerStyle
{
    public LayoutStyle InfoContainerLayoutStyling { get; set; }
    public TextStyle InfoContainerTextStyling { get; set; }
    public ColorStyle Background { get; set; }

    public SpawnTimerInfoContainerStyle(LayoutStyle infoContainerLayoutStyling, TextStyle infoContainerTextStyling, ColorStyle background)
    {
        InfoContainerLayoutStyling = infoContainerLayoutStyling;
        InfoContainerTextStyling = infoContainerTextStyling;
        Background = background;
    }
}

/// <summary>
/// Mirror is carried alongside the two container styles; the default constructor sets it per
/// objective.
/// </summary>
public class SpawnTimer
{
    public SpawnTimerIconContainerStyle SpawnTimerIconContainerStyle { get; set; }
    public SpawnTimerInfoContainerStyle SpawnTimerInfoContainerStyle { get; set; }
    public bool Mirror { get; set; }
    
    public SpawnTimer(SpawnTimerIconContainerStyle spawnTimerIconContainerStyle, SpawnTimerInfoContainerStyle spawnTimerInfoContainerStyle, bool mirror)
    {
        this.SpawnTimerIconContainerStyle = spawnTimerIconContainerStyle;
        this.SpawnTimerInfoContainerStyle = spawnTimerInfoContainerStyle;
        Mirror = mirror;
    }
}
