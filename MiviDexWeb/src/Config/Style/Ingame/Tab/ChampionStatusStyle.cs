/*
 * Groups progress bar styles: one health bar, one XP bar, and a dictionary with a bar style for
 * each ResourceType. The constructor stores the dictionary reference it receives, so later changes
 * to that dictionary show up here.
 */
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.Tab;

public class ChampionStatusStyle
{
    public ChampionStatusStyle(Dictionary<ResourceType, ProgressBarStyle> ResourceBar, ProgressBarStyle HealthBar, ProgressBarStyle xpBar)
    {
        this.ResourceBar = ResourceBar;
        this.HealthBar = HealthBar;
        XpBar = xpBar;
    }

    public Dictionary<ResourceType, ProgressBarStyle> ResourceBar { get; set; }
    public ProgressBarStyle HealthBar { get; set; }
    public ProgressBarStyle XpBar { get; set; }
}
