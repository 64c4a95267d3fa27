/*
 * Groups the styles for an objective timer: timer text, a separate GoldText style, container
 * layout and background. Each primary constructor argument initialises the matching settable
 * property.
 */
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes 
{
    public class ObjectiveTimer(
        TextStyle   TimerText,
        TextStyle   GoldText,
        LayoutStyle TimerContainerLayout,
        ColorStyle  Background
        )
    {
        
        public TextStyle   TimerText {get;set;} = TimerText;
        public TextStyle   GoldText {get;set;} = GoldText;
        public LayoutStyle TimerContainerLayout {get;set;} = TimerContainerLayout;
        public ColorStyle  Background {get;set;} = Background;
    }
}
