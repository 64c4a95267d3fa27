/*
 * Holds the style settings for a level and XP tracker overlay, registered under the "SideInfoPage"
 * type identifier with Feature.SatSideInfo as its minimum feature. The parameterless constructors
 * supply defaults. UpdateFileVersion brings settings saved by older versions up to the 1.7 shape
 * by replacing sections with those defaults. PlayerXpLevelStyle groups text, bar, layout, champion
 * image and number container styles under one property.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes
{
    [StyleVariant(OutDir = "ingame", Category = "Graphs", TypeIdentifier = "SideInfoPage", MinimumFeature = Feature.SatSideInfo)]
    [ConfigFileVersion("1.7")]
    public class LevelXpTrackerStyle : IStyleVariant
    {
        public GlobalPosition Position { get; set; }
        public LayoutStyle Layout { get; set; }
        public TextStyle TextStyle { get; set; }
        public ColorStyle Background { get; set; }
        public PlayerXpLevelStyle PlayerXpLevelStyle { get; set; }

        /// <summary>
        /// The checks are independent ifs, not else-if, so an old file passes through every step
        /// that applies. A file at 1.4 has its layout, text, background and player styles replaced
        /// and then its position too. A file at 1.6 only gets the new position, and a file at 1.7
        /// is left unchanged.
        /// </summary>
        public void UpdateFileVersion(Version previous)
        {
            if (previous < new Version(1, 5))
            {
                // A fresh instance is built only to read its defaults. Position is not copied here
                // because the 1.7 step below resets it for every version under 1.5 as well.
                var defaults = new LevelXpTrackerStyle();
                Layout = defaults.Layout;
                TextStyle = defaults.TextStyle;
                Background = defaults.Background;
                PlayerXpLevelStyle = defaults.PlayerXpLevelStyle;
            }
            if (previous < new Version(1, 7))
            {
                // The same left-aligned position the constructor sets as its default.
                Position = new GlobalPosition(ContentAlign.Left, "0px", "110px");
            }
        }

        /// <summary>
        /// Matches the ConfigFileVersion attribute; files saved at this version skip both migration
        /// steps.
        /// </summary>
        public Version FileVersion { get; set; } = new(1, 7);
        public LevelXpTrackerStyle()
        {
            Position = new GlobalPosition(ContentAlign.Left, "0px", "110px");
            TextStyle = new TextStyle("Arial", "700", "20px", "", "#FFFFFF", null, false);
            // Assigned from a hex string, which relies on a conversion from string to ColorStyle.
            Background = "#111111";
            Layout = new LayoutStyle("24px 24px 24px 24px", "", new BorderStyle("", "", "", ""), "584px", "287px", "");
            PlayerXpLevelStyle = new PlayerXpLevelStyle();
        }

        /// <summary>
        /// Stores each section exactly as given, with no defaults filled in.
        /// </summary>
        public LevelXpTrackerStyle(GlobalPosition position, LayoutStyle layout, TextStyle textStyle, ColorStyle background, PlayerXpLevelStyle playerXpLevelStyle)
        {
            Position = position;
            Layout = layout;
            TextStyle = textStyle;
            Background = background;
            PlayerXpLevelStyle = playerXpLevelStyle;
        }
    }

    public class PlayerXpLevelStyle
    {
        public TextStyle TextStyle { get; set; }
        public LayoutStyle Bar { get; set; }
        public LayoutStyle Layout { get; set; }
        public ChampionIamgeStyle ChampionImage { get; set; }
        public NumberContainerStyle NumberContainer { get; set; }

        /// <summary>
        /// The font size is left empty in this text style, unlike the number container's 20px. The
        /// champion image and the number container both get a 1.5px first border value.
        /// </summary>
        public PlayerXpLevelStyle() {
            TextStyle = new TextStyle("Arial", "700", "", "", "#FFFFFF", null, false);
            Layout = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "39.3px", "", "");
            Bar = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "24px", "", "");
            ChampionImage = new ChampionIamgeStyle()
            {
                Layout = new LayoutStyle("", "", new BorderStyle("1.5px", "", "", ""), "39.3px", "39.3px", ""),
                TextStyle = new TextStyle("Arial", "700", "", "", "#FFFFFF", null, false),
                Background = ""
            };
            NumberContainer = new NumberContainerStyle()
            {
                Layout = new LayoutStyle("", "", new BorderStyle("1.5px", "", "", ""), "31px", "40px", ""),
                TextStyle = new TextStyle("Arial", "700", "20px", "", "#FFFFFF", null, false)
            };
        }
    }

    /// <summary>
    /// Carries only a layout. The parameterless constructor gives it "0px" measures and an empty
    /// border.
    /// </summary>
    public class ChampionImageStyle
    {
        public LayoutStyle Layout { get; set; }
        public ChampionImageStyle(LayoutStyle layout)
        {
            Layout = layout;
        }
        public ChampionImageStyle() {
            Layout = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "0px", "0px", "");
        }
    }

    /// <summary>
    /// The parameterless default uses weight 400 and 16px text. PlayerXpLevelStyle replaces both
    /// the layout and the text through its object initializer when it creates one.
    /// </summary>
    public class NumberContainerStyle
    {
        public LayoutStyle Layout { get; set; }
        public TextStyle TextStyle { get; set; }
        public NumberContainerStyle(LayoutStyle layout, TextStyle text)
        {
            Layout = layout;
            TextStyle = text;
        }
        public NumberContainerStyle() {
            Layout = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "0px", "0px", "");
            TextStyle = new TextStyle("Arial", "400", "16px", "", "#FFFFFF", null, false);
        }
    }

}
