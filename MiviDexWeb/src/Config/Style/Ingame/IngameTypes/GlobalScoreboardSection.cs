/*
 * Bundles the style pieces of a global scoreboard: team info, team icon, team scores, objective
 * list and a boolean indicator. GlobalScoreboardSection and GlobalScoreboardBooleanIndicator take
 * every value through their primary constructors. TeamIconStyle has an explicit constructor and
 * also a parameterless one that fills in fixed defaults.
 */
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes
{
    public class GlobalScoreboardSection(
        TeamInfo Teaminfo,
        TeamIconStyle TeamIcon,
        TeamScores TeamScores,
        ObjectiveList ObjectiveList,
        GlobalScoreboardBooleanIndicator BooleanIndicator
    )
    {
        /// <summary>
        /// The property keeps the parameter's spelling Teaminfo, with a lowercase i, although its
        /// type is TeamInfo.
        /// </summary>
        public TeamInfo Teaminfo { get; set; } = Teaminfo;
        public TeamIconStyle TeamIcon { get; set; } = TeamIcon;
        public TeamScores TeamScores { get; set; } = TeamScores;
        public ObjectiveList ObjectiveList { get; set; } = ObjectiveList;
        public GlobalScoreboardBooleanIndicator BooleanIndicator { get; set; } = BooleanIndicator;
    }

    public class GlobalScoreboardBooleanIndicator(
        LayoutStyle layout,
        string gap,
        ColorStyle activeColor,
        ColorStyle inactiveColor,
        ColorStyle backgroundColor
    )
    {
        public LayoutStyle Layout { get; set; } = layout;
        /// <summary>
        /// Gap is a raw string rather than a style object, so the caller's value is stored without
        /// any checks.
        /// </summary>
        public string Gap { get; set; } = gap;
        public ColorStyle ActiveColor { get; set; } = activeColor;
        public ColorStyle InactiveColor { get; set; } = inactiveColor;
        public ColorStyle BackgroundColor { get; set; } = backgroundColor;
    }

    public class TeamIconStyle
    {
        public LayoutStyle Layout {get;set;}
        public ColorStyle  Background {get;set;}

        public TeamIconStyle(LayoutStyle layoutStyle, ColorStyle background)
        {
            Layout = layoutStyle;
            Background = background;
        }

        /// <summary>
        /// The default layout is built from fixed values, including two 4rem entries and a border
        /// made of four empty strings. The background is a solid #000000.
        /// </summary>
        public TeamIconStyle()
        {
            Layout = new LayoutStyle("0.5rem", "0px", new BorderStyle("", "", "", ""), "4rem", "4rem", "" );
            Background = new ColorStyle("#000000");
        }
    }

}
