/*
 * Pairs a layout with a text style, both seeded from constructor arguments and settable.
 */
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.Twitch
{
    public class TotalVotes(
        LayoutStyle Layout,
        TextStyle Text
    )
    {
        public LayoutStyle Layout { get; set; } = Layout;
        public TextStyle Text { get; set; } = Text;
    }
}
