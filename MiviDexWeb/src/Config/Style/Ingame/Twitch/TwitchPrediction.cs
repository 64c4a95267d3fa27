/*
 * Defines the saved style variant for a Twitch prediction, built from nested holders for the
 * wrapper, headline, timer badge, two-sided bar and point labels. The parameterless constructor
 * supplies every default. UpdateFileVersion rewrites values loaded from an older file. Each nested
 * type copies its primary-constructor arguments into settable properties.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.Twitch
{
    /// <summary>
    /// StyleVariant gives the output directory, type identifier and category for this variant;
    /// ConfigFileVersion carries the same 1.1 that FileVersion starts at.
    /// </summary>
    [StyleVariant(OutDir = "ingame", TypeIdentifier = "TwitchPrediction", Category = "Twitch")]
    [ConfigFileVersion("1.1")]
    public class TwitchPrediction(GlobalPosition position, PredictionWrapper predictionWraper, TextStyle headline, TimerBadgePrediction timerBadge, PredictionBar predictionBar, PredictionPoints predictionPoints) : IStyleVariant
    {
        public GlobalPosition Position { get; set; } = position;
        public PredictionWrapper PredictionWrapper { get; set; } = predictionWraper;
        public TextStyle Headline { get; set; } = headline;
        public TimerBadgePrediction TimerBadge { get; set; } = timerBadge;
        public PredictionBar PredictionBar { get; set; } = predictionBar;
        public PredictionPoints PredictionPoints { get; set; } = predictionPoints;
        /// <summary>
        /// Each new instance starts at 1.1, and UpdateFileVersion never changes it, so raising the
        /// version means editing both this value and the attribute.
        /// </summary>
        public Version FileVersion { get; set; } = new("1.1");

        /// <summary>
        /// Upgrades values from an older file: with previous 1.0 the check 1.0 &lt; 1.1 holds and
        /// the three settings below are overwritten, while with 1.1 or later nothing changes.
        /// </summary>
        public void UpdateFileVersion(Version previous)
        {
            if (previous < new Version("1.1"))
            {
                this.Position = new GlobalPosition(ContentAlign.BottomRight, "0px", "7.4375rem");
                // Edits the existing wrapper layout in place, so PredictionWrapper and its Layout
                // must be non-null or a NullReferenceException follows; the other layout values
                // are kept.
                this.PredictionWrapper.Layout.Width = "306px";
                this.PredictionWrapper.Background = new("#000000");
            }
        }

        /// <summary>
        /// Builds the full default style; its position, 306px wrapper width and #000000 wrapper
        /// background match what UpdateFileVersion forces on older files.
        /// </summary>
        public TwitchPrediction() : this(
            new GlobalPosition(ContentAlign.BottomRight, "0px", "7.4375rem"),
            new PredictionWrapper(
                new LayoutStyle("14px", "", new BorderStyle("", "", "", "8px"), "", "306px", ""),
                new("#000000")
            ),
            new TextStyle("Arial", "700", "14px", "left", "#FFFFFF"),
            new TimerBadgePrediction(
                 new LayoutStyle("2px 8px", "", new BorderStyle("1px", "solid", "#C0322126", "4px")),
                 new("#00000099"),
                 new TextStyle("Arial", "700", "0.75rem", "center", "#FFFFFF"),
                 new("#ff6467")
             ),
            new PredictionBar(
                new LayoutStyle("", "12px 0px", new BorderStyle("1px", "solid", "#FFFFFF0D", "4px"), "28px", "100%", ""),
                new BarStyle(
                    new LayoutStyle("0px 12px", "", new BorderStyle("", "", "#", ""), "100%"),
                    new("#9146FF"),
                    new TextStyle("Arial", "900", "11px", "left", "#FFFFFF")
                ),
                new BarStyle(
                    new LayoutStyle("0px 12px", "", new BorderStyle("", "", "#", ""), "100%"),
                    new("#FFFFFF1A"),
                    new TextStyle("Arial", "900", "11px", "left", "#FFFFFF")
                )
            ),
            new PredictionPoints(
                new LayoutStyle("0px 0px", "", new BorderStyle("", "", "", "")),
                new TextStyle("Arial", "700", "9px", "", "#FFFFFF99"),
                new TextStyle("Arial", "700", "9px", "", "#FFFFFF99")
            )
        )
        { }
    }

    public class PredictionWrapper(
        LayoutStyle Layout,
        ColorStyle Background
    )
    {
        public LayoutStyle Layout { get; set; } = Layout;
        public ColorStyle Background { get; set; } = Background;
    }

    public class TimerBadgePrediction(
        LayoutStyle Layout,
        ColorStyle Background,
        TextStyle TimerText,
        ColorStyle TimerTextColorEnding
    )
    {
        public LayoutStyle Layout { get; set; } = Layout;
        public ColorStyle Background { get; set; } = Background;
        public TextStyle TimerText { get; set; } = TimerText;
        /// <summary>
        /// Kept apart from TimerText's color; the defaults set it to #ff6467 while TimerText uses
        /// #FFFFFF.
        /// </summary>
        public ColorStyle TimerTextColorEnding { get; set; } = TimerTextColorEnding;
    }

    public class PredictionBar(
        LayoutStyle Layout,
        BarStyle Winner,
        BarStyle Loser
    )
    {
        public LayoutStyle Layout { get; set; } = Layout;
        /// <summary>
        /// In the defaults Winner and Loser share layout and text and differ only in background,
        /// #9146FF against #FFFFFF1A.
        /// </summary>
        public BarStyle Winner { get; set; } = Winner;
        public BarStyle Loser { get; set; } = Loser;
    }

    public class BarStyle(
        LayoutStyle Layout,
        ColorStyle Background,
        TextStyle Text
    )
    {
        public LayoutStyle Layout { get; set; } = Layout;
        public ColorStyle Background { get; set; } = Background;
        public TextStyle Text { get; set; } = Text;
    }

    public class PredictionPoints(
        LayoutStyle Layout,
        TextStyle WinnerText,
        TextStyle LoserText
    )
    {
        public LayoutStyle Layout { get; set; } = Layout;
        /// <summary>
        /// The defaults give winner and loser identical text styles, so they look the same until
        /// one is changed.
        /// </summary>
        public TextStyle WinnerText { get; set; } = WinnerText;
        public TextStyle LoserText { get; set; } = LoserText;
    }
}
