/*
 * Two plain holders for the versus badge and the score display used by MatchCardStyle; each
 * constructor copies its arguments into the matching properties in the order given, without
 * checks.
 */
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes
{
    public class MatchupVersusStyle
    {
        public MatchupVersusStyle(TextStyle text, ColorStyle background, LayoutStyle layout, string vsText)
        {
            Text = text;
            Background = background;
            Layout = layout;
            VsText = vsText;
        }

        public TextStyle Text { get; set; }
        public ColorStyle Background { get; set; }
        public LayoutStyle Layout { get; set; }
        public string VsText { get; set; }
    }

    /// <summary>
    /// Stores the score text, the ScoreDisplayMode and ScoreDotBorderMode choices, the dot size as
    /// a CSS length string, and separate colours for filled and empty dots.
    /// </summary>
    public class MatchupScoreStyle
    {
        public MatchupScoreStyle(TextStyle text, ScoreDisplayMode displayMode, ScoreDotBorderMode borderMode, string dotSize, ColorStyle dotColor, ColorStyle dotEmptyColor, LayoutStyle layout)
        {
            Text = text;
            DisplayMode = displayMode;
            BorderMode = borderMode;
            DotSize = dotSize;
            DotColor = dotColor;
            DotEmptyColor = dotEmptyColor;
            Layout = layout;
        }

        public TextStyle Text { get; set; }
        public ScoreDisplayMode DisplayMode { get; set; }
        public ScoreDotBorderMode BorderMode { get; set; }
        public string DotSize { get; set; }
        public ColorStyle DotColor { get; set; }
        public ColorStyle DotEmptyColor { get; set; }
        public LayoutStyle Layout { get; set; }
    }
}
