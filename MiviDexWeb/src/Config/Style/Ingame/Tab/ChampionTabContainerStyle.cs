/*
 * Bundles background color, gap, direction strings, layout and two shadow colors into one
 * immutable record.
 */
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.Tab
{
    /// <summary>
    /// Being a positional record, two instances with equal values compare equal.
    /// </summary>
    public record ChampionTabContainerStyle(
        ColorStyle BackgroundColor, 
        string Gap, 
        string XDirection, 
        string YDirection,
        LayoutStyle LayoutStyling,
        ColorStyle ShadowBaron,
        ColorStyle ShadowDragon
        );
}
