/*
 * Holds the styling for a match card: layout, background, team tag text, the versus badge, the
 * score display, icon size, highlight colours and two text templates. The full constructor copies
 * fourteen supplied values straight into the properties with no checks, so a null argument stays
 * null. The parameterless constructor fills every one of those fourteen properties with built-in
 * defaults. The nested versus and score parts are MatchupVersusStyle and MatchupScoreStyle
 * holders, each given its own text, colour and layout values.
 */
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes
{
    public class MatchCardStyle
    {
        public LayoutStyle Layout { get; set; }


        public ColorStyle Background { get; set; }
        public TextStyle TeamTag { get; set; }

        public MatchupVersusStyle Versus { get; set; }
        public MatchupScoreStyle Score { get; set; }
        public string IconSize { get; set; }
        public ColorStyle UpcomingHighlight { get; set; }
        public ColorStyle UpcomingBorder { get; set; }

        public ColorStyle WinnerColor { get; set; }
        public ColorStyle LoserColor { get; set; }
        public ColorStyle DefaultColor { get; set; }

        public TextStyle DateText { get; set; }

        public string DateTimeTemplate { get; set; }

        public string TeamTagTemplate { get; set; }

        /// <summary>
        /// Assigns each argument to its property in order; the argument named defaultDateText lands
        /// in DateText.
        /// </summary>
        public MatchCardStyle(
           LayoutStyle layout,
            ColorStyle background,
            TextStyle teamTag,
            MatchupVersusStyle versus,
            MatchupScoreStyle score,
            string iconSize,
            ColorStyle upcomingHighlight,
            ColorStyle upcomingBorder,
            ColorStyle winnerColor,
            ColorStyle loserColor,
            ColorStyle defaultColor,
            TextStyle defaultDateText,
            string dateTimeTemplate,
            string teamTagTemplate)
        {

            Layout = layout;
            Background = background;
            TeamTag = teamTag;

            Versus = versus;
            Score = score;
            IconSize = iconSize;
            UpcomingHighlight = upcomingHighlight;
            UpcomingBorder = upcomingBorder;
            WinnerColor = winnerColor;
            LoserColor = loserColor;
            DefaultColor = defaultColor;
            DateText = defaultDateText;
            DateTimeTemplate = dateTimeTemplate;
            TeamTagTemplate = teamTagTemplate;
        }


        /// <summary>
        /// Builds the default card. Sizes are mostly in vh, so they scale with the viewport height
        /// rather than with the font size.
        /// </summary>
        public MatchCardStyle()
        {
            // The margin uses CSS four-value shorthand (top, right, bottom, left), so the card
            // gets 3vh on top and at the sides but only 1vh below.
            Layout = new LayoutStyle(
                          "3vh 3vh 1vh 3vh", // margin
                          "0px", // padding
                          new BorderStyle("0px", "solid", "transparent", "8px"),
                          "auto", // position
                          "100%", // width
                          ""
                      );
            Background = new ColorStyle("#ededf026");
            // Score defaults to dot mode with borders always drawn and 2vh dots, filled and empty
            // dots taking the two colours in that order. Its text style passes an empty font
            // family and omits the sixth argument that the Versus and TeamTag text styles give as
            // null.
            Score = new MatchupScoreStyle(
                new TextStyle(
                    "",     // fontFamily
                    "700",  // fontWeight
                    "4vh",  // fontSize
                    "center", // alignment
                    "#FFFFFF"
                ),
                ScoreDisplayMode.Dots, // Display as dots by default
                ScoreDotBorderMode.Always, // Show borders always
                "2vh", // Dot size
                new ColorStyle("#FFFFFF"), // Dot color
                new ColorStyle("rgba(255,255,255,0.3)"), // Empty dot color
                new LayoutStyle(
                    "1vh 0px 0px 0px", // margin
                    "0px",            // padding
                    new BorderStyle("0px", "solid", "transparent", "0px"),
                    "auto",           // position
                    "100%",           // width
                    ""
                )
            );

            // The badge margin "0.4vh 1vh" is CSS two-value shorthand: 0.4vh above and below, 1vh
            // left and right. The trailing "VS" becomes its VsText.
            Versus = new MatchupVersusStyle(
                new TextStyle(
                    "Arial",   // fontFamily
                    "700",     // fontWeight
                    "2vh",     // fontSize
                    "center",  // alignment
                    "#FFFFFF", // color
                    null       // textOutline
                ),
                new ColorStyle("rgba(255,255,255,0.15)"), // background color
                new LayoutStyle(
                    "0.4vh 1vh",
                    "0px",
                    new BorderStyle("0px", "solid", "transparent", "4px"),
                    "auto",   // position
                    "auto",   // width
                    ""
                ),
                "VS"
            );
            IconSize = "8vh";
            TeamTag = new TextStyle(
                          "Arial",
                          "700",
                          "2.5vh",
                          "center",
                          "#FFFFFF",
                          null
                      );
            UpcomingHighlight = new ColorStyle("#f4ffbd7f");
            // UpcomingBorder and WinnerColor are built from the same colour string but as separate
            // instances, so changing one leaves the other as it is.
            UpcomingBorder = new ColorStyle("#f1ff51ff");


            // Winner - bright accent (gold/yellow) - VERY visible
            WinnerColor = new ColorStyle("#f1ff51ff");      // Gold

            // Loser - dim white - clearly different from winner
            LoserColor = new ColorStyle("rgba(255,255,255,0.4)");

            // Default - white
            DefaultColor = new ColorStyle("#FFFFFF");

            DateText = new TextStyle(
                "Arial",
                "700",
                "3vh",
                "center",
                "#ffffffff"
            );

            // Placeholders sit in double braces: DateTimeTemplate defaults to the time24h field
            // and TeamTagTemplate to teamTag.
            DateTimeTemplate = "{{time24h}}";
            TeamTagTemplate = "{{teamTag}}";
        }
    }
}
