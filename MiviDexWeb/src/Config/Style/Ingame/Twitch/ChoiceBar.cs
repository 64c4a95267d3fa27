/*
 * Holds a choice bar's style: a layout plus a background color and a separate bar color, all
 * replaceable after construction.
 */
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.Twitch
{
    public class ChoiceBar(
        LayoutStyle Layout,
        ColorStyle Background,
        ColorStyle BackgroundBar
    )
    {
        public LayoutStyle Layout { get; set; } = Layout;
        public ColorStyle Background { get; set; } = Background;
        public ColorStyle BackgroundBar { get; set; } = BackgroundBar;
    }
}
