/*
 * Groups the styles for an in-game timer: its text, its container layout and its background. Each
 * primary constructor argument seeds the settable property of the same name.
 */
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes
{
    public class GameTimer(
            TextStyle TimerText,
            LayoutStyle TimerContainerLayout,
            ColorStyle Background
            )
    {
        public TextStyle   TimerText {get;set;} = TimerText;
        public LayoutStyle TimerContainerLayout {get;set;} = TimerContainerLayout;
        public ColorStyle  Background {get;set;} = Background;


    }
}
