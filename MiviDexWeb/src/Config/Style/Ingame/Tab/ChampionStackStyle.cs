/*
 * Pairs a TextStyle with an outline color string. The constructor sets both, and either can be
 * changed afterwards.
 */
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.Tab;

public class ChampionStackStyle
{
    public ChampionStackStyle(TextStyle TextStyling, string TextColorOutline)
    {
        this.TextStyling = TextStyling;
        this.TextColorOutline = TextColorOutline;
    }

    public TextStyle TextStyling { get; set; }
    public string TextColorOutline { get; set; }
}
