/*
 * Defines the saved style for a kill participation panel: position, frame, title, percentage and
 * KDA text, divider, a best-duo section, team colors and the champion icon. The constructor sets
 * every default. UpdateFileVersion then resets chosen properties for files older than 1.1, 1.2 or
 * 1.3. Unlike the kill feed, these steps overwrite their properties without comparing them to old
 * defaults, so user edits to those properties are lost during the upgrade.
 */
using System;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "KillParticipation", Category = "Graphs")]
[ConfigFileVersion("1.3")]
public class KillParticipationStyle : IStyleVariant
{
    public GlobalPosition Position { get; set; }
    public LayoutStyle Layout { get; set; }
    public ColorStyle Background { get; set; }
    public BorderStyle Border { get; set; }
    public string TitleLabel { get; set; }
    public string TitlePadding { get; set; }
    public TextStyle TitleText { get; set; }
    public TextStyle PctText { get; set; }
    public TextStyle KdaText { get; set; }
    public ColorStyle DividerColor { get; set; }
    public string DividerWidth { get; set; }
    public bool ShowBestDuo { get; set; } = true;
    public string BestDuoLabel { get; set; }
    public TextStyle BestDuoText { get; set; }
    public ColorStyle BlueTeamColor { get; set; }
    public ColorStyle RedTeamColor { get; set; }
    public ImageStyle ChampionIcon { get; set; }
    public string ChampionAspectRatio { get; set; }
    /// <summary>
    /// Defaults to 1.3, which matches the ConfigFileVersion attribute.
    /// </summary>
    public Version FileVersion { get; set; } = new(1, 3);

    /// <summary>
    /// All reference-typed properties are set here and not in initializers, so a newly built style
    /// has no null members.
    /// </summary>
    public KillParticipationStyle() {
        Position = new GlobalPosition(contentAlign: ContentAlign.BottomRight, offsetY: "0px", offsetX: "0px");
        Layout = new LayoutStyle(
            gap: "8px", padding: "0px", border: new BorderStyle(width: "0px", style: "none", color: new ColorStyle("transparent"), radius: "0px"),
            width: "270px", height: "40%", margin: "10px 10px 0px 0px"
        );
        Background = new ColorStyle("#000000");
        Border = new BorderStyle(width: "1px", style: "solid", color: new ColorStyle("rgba(255,255,255,0.1)"), radius: "10px");
        TitleLabel = "KILL PARTICIPATION";
        TitlePadding = "0px 0px 6px 0px";
        TitleText = new TextStyle("Arial", "700", "10px", "center", new ColorStyle("rgba(255,255,255,0.55)"));
        PctText = new TextStyle("Arial", "700", "12px", "left", new ColorStyle("rgba(255,255,255,0.9)"));
        KdaText = new TextStyle("Arial", "400", "9px", "center", new ColorStyle("rgba(255,255,255,0.5)"));
        DividerColor = new ColorStyle("rgba(255,255,255,0.2)");
        DividerWidth = "1px";
        ShowBestDuo = true;
        BestDuoLabel = "Best Duo";
        BestDuoText = new TextStyle("Arial", "700", "8px", "center", new ColorStyle("rgba(255,255,255,0.7)"));
        BlueTeamColor = new ColorStyle(Team.Blue);
        RedTeamColor = new ColorStyle(Team.Red);
        ChampionIcon = new ImageStyle(
            padding: "0px",
            margin: "0px",
            border: new BorderStyle(width: "1px", style: "solid", color: new ColorStyle("rgba(255,255,255,0.2)"), radius: "50%"),
            width: "24px",
            height: "24px"
        );
        // The value is an SVG preserveAspectRatio setting that centers the image and crops it to
        // fill the box.
        ChampionAspectRatio = "xMidYMid slice";
    }

    /// <summary>
    /// Steps are cumulative, so a 1.0 file runs all three. The 1.1 step sets PctText to 13px, while
    /// the constructor default is 12px, so a migrated pre-1.1 file ends up with 13px.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {
        if (previous < new Version(1, 1)) {
            TitleLabel = "KILL PARTICIPATION";
            BestDuoLabel = "Best Duo";
            PctText = new TextStyle(fontFamily: "Arial", fontWeight: "700", fontSize: "13px", align: "left", color: new ColorStyle("rgba(255,255,255,0.9)"));
            BlueTeamColor = new ColorStyle(Team.Blue);
            RedTeamColor = new ColorStyle(Team.Red);
        }

        if (previous < new Version(1, 2))
        {
            // Forced on for every pre-1.2 file, even one that had saved false.
            ShowBestDuo = true;
        }

        if (previous < new Version(1, 3)) {
            // Resets the title padding, divider, best-duo text and icon aspect ratio to the
            // constructor's values.
            TitlePadding = "0px 0px 6px 0px";
            DividerColor = new ColorStyle("rgba(255,255,255,0.2)");
            DividerWidth = "1px";
            BestDuoText = new TextStyle("Arial", "700", "8px", "center", new ColorStyle("rgba(255,255,255,0.7)"));
            ChampionAspectRatio = "xMidYMid slice";
        }
    }
}
