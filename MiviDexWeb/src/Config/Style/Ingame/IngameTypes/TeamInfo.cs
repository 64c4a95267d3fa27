/*
 * Gathers the styles for a team's info block: a container layout, a background and a required
 * team-name text style. The extra info text and the season score use OptionalTextStyle instead of
 * TextStyle.
 */
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes
{
    public class TeamInfo(
        LayoutStyle TextContainerLayout,
        ColorStyle Background,
        TextStyle TeamName,
        OptionalTextStyle TeamInfoText,
        OptionalTextStyle SeasonScore
        )
    {
        public LayoutStyle     TextContainerLayout {get;set;} = TextContainerLayout;
        public TextStyle       TeamName { get; set; } = TeamName;
        public OptionalTextStyle TeamInfoText { get; set; } = TeamInfoText;
        public ColorStyle      Background {get;set;} = Background;
        public OptionalTextStyle SeasonScore {get;set;} = SeasonScore;
    }
}
