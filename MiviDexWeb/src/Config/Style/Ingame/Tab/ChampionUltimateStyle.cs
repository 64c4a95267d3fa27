/*
 * Wraps one LayoutStyle, supplied by the constructor and exposed as a settable LayoutStyling
 * property.
 */
using MiviDex.Common.Style.Shared;
using MiviDex.Web.Config;

namespace MiviDex.Web.Config.Style.Ingame.Tab;

public class ChampionUltimateStyle
{
	public ChampionUltimateStyle(LayoutStyle LayoutStyling)
	{
		this.LayoutStyling = LayoutStyling;
	}

	public LayoutStyle LayoutStyling { get; set; }
}
