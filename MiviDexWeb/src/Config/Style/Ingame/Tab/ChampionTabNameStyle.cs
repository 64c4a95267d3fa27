/*
 * Pairs a TextStyle with a name template string. The constructor sets both, and either can be
 * changed afterwards.
 */
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.Tab;

public class ChampionTabNameStyle
{
    /// <summary>
    /// When the caller passes no template, NameTemplate becomes "{{playerName}}".
    /// </summary>
    public ChampionTabNameStyle(TextStyle TextStyling, string NameTemplate = "{{playerName}}")
    {
        this.TextStyling = TextStyling;
        this.NameTemplate = NameTemplate;
    }

    public TextStyle TextStyling { get; set; }
    public string NameTemplate { get; set; }
}
