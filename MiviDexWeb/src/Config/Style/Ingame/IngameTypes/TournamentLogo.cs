/*
 * Pairs a layout and a background style for the tournament logo. Both are set through the
 * constructor and can be replaced later.
 */
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes 
{
    public class TournamentLogo(
        LayoutStyle Layout,
        ColorStyle Background
        )
    {
        public LayoutStyle     Layout {get;set;} = Layout;
        public ColorStyle     Background {get;set;} = Background;
    }
}
