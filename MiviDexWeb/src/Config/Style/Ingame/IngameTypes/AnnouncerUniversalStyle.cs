/*
 * Holds the settings for an announcer style variant: one text style, three pairs of source and
 * target color strings (red team, blue team and default), an ad flag, a double-event ad version
 * number and a scale. The parameterless constructor fills every property with fixed defaults. The
 * second constructor copies each argument in as given without checks, so a null text style or
 * color pair passes straight through. The file version stays at 1.0 and the upgrade hook changes
 * nothing.
 */
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", MinimumFeature = Feature.ANNOUNCER, TypeIdentifier = "Announcer Styles", Category = "Announcer", Format = StyleVariantFormat.WEB)]
public class AnnouncerUniversalStyle : IStyleVariant
{
    /// <summary>
    /// Makes no changes for any previous version, so a loaded style keeps exactly the values it was
    /// read with.
    /// </summary>
    public void UpdateFileVersion(System.Version previous)
    {
    }

    public System.Version FileVersion { get; set; } = new System.Version(1, 0);

    public TextStyle TextStyle { get; set; }
    public AnnouncerColors RedTeamColors { get; set; }
    public AnnouncerColors BlueTeamColors { get; set; }
    public AnnouncerColors DefaultColors { get; set; }
    public bool UseAdd { get; set; }
    public uint DoubleEventAdVersion { get; set; }
    public int Scale { get; set; }

    public AnnouncerUniversalStyle()
    {
        TextStyle = new TextStyle("Arial", "700", "19px", "center", (ColorStyle)"#FFFFFF", null, false, TextOrientation.Mixed, WritingMode.HorizontalTb);
        BlueTeamColors = new AnnouncerColors("#00A2E8", "#1E90FF");
        RedTeamColors = new AnnouncerColors("#D13837", "#FF4500");
        DefaultColors = new AnnouncerColors("#333333", "#FFFFFF");
        UseAdd = false;
        DoubleEventAdVersion = 1;
        Scale = 1;
    }

    public AnnouncerUniversalStyle(TextStyle textStyle, AnnouncerColors redTeamColors,
        AnnouncerColors blueTeamColors, AnnouncerColors defaultColors, bool useAdd, uint doubleEventAdVersion, int scale)
    {
        TextStyle = textStyle;
        RedTeamColors = redTeamColors;
        BlueTeamColors = blueTeamColors;
        DefaultColors = defaultColors;
        UseAdd = useAdd;
        DoubleEventAdVersion = doubleEventAdVersion;
        Scale = scale;
    }
}

/// <summary>
/// Pairs two color strings stored exactly as given; nothing here checks their format or rejects
/// null.
/// </summary>
public class AnnouncerColors
{
    public AnnouncerColors(string source, string target)
    {
        Source = source;
        Target = target;
    }

    public string Source { get; set; }
    public string Target { get; set; }
}
