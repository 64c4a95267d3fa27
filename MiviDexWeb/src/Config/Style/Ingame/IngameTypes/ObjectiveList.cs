/*
 * Holds the layout, background and text styles for an objective list. They come either from the
 * caller or from fixed defaults.
 */
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes
{
    public class ObjectiveList
    {
        public LayoutStyle     ObjectiveListLayout {get;set;}
        public ColorStyle      Background {get;set;}
        public TextStyle       Text {get;set;}

        public ObjectiveList(LayoutStyle objectiveListLayoutStyle, ColorStyle background, TextStyle text)
        {
            ObjectiveListLayout = objectiveListLayoutStyle;
            Background = background;
            Text = text;
        }

        /// <summary>
        /// The default background is a CSS linear-gradient string, not a single colour. It stays
        /// black to 50% and then fades to fully transparent #00000000. The default text is Arial at
        /// 1.25rem, centred, in #FFFFFF.
        /// </summary>
        public ObjectiveList()
        {
            ObjectiveListLayout = new LayoutStyle("0px", "0px", new BorderStyle("", "", "", ""), "2rem", "", "" );
            Background = new ColorStyle("linear-gradient(180deg, #000000 0%, #000000 50%, #00000000 100%)");
            Text = new TextStyle("Arial", "400", "1.25rem", "center", "#FFFFFF");
        }
    }
}
