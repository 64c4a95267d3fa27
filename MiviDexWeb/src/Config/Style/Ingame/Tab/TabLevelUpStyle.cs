/*
 * Level-up popup style built either from fixed defaults or from explicit values.
 */
using MiviDex.Common.Style.Shared;
using MiviDex.Web.Config;

namespace MiviDex.Web.Config.Style.Ingame.Tab;

public class TabLevelUpStyle
{
	/// <summary>
	/// The initializer and both constructors agree on true.
	/// </summary>
	public bool ShowOnlyMajorLevelUps { get; set; } = true;
	public ColorStyle Background { get; set; }
	public TextStyle Text { get; set; }
	public float AnimationDuration { get; set; }

	/// <summary>
	/// Defaults: black background, Arial weight 500 at 3rem centered white text, duration 4000.
	/// </summary>
	public TabLevelUpStyle()
	{
		Background = new ColorStyle("#000000");
		Text = new TextStyle("Arial", "500", "3rem", "center", "#FFFFFF");
		AnimationDuration = 4000;
		ShowOnlyMajorLevelUps = true;
	}

	/// <summary>
	/// Omitting showOnlyMajorLevelUps keeps it true.
	/// </summary>
	public TabLevelUpStyle(ColorStyle background, TextStyle text, float animationDuration, bool showOnlyMajorLevelUps = true)
	{
		Background = background;
		Text = text;
		AnimationDuration = animationDuration;
		ShowOnlyMajorLevelUps = showOnlyMajorLevelUps;
	}
}
