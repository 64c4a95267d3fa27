using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.GameLib.Ingame.Style.DamageGraph;

/// <summary>
/// The damage bars shown under the scoreboard, one bar a player, coloured by side.
/// </summary>
[StyleVariant(OutDir = "ingame", TypeIdentifier = nameof(ScoreboardDamageGraphStyle), Category = "Graphs")]
[ConfigFileVersion("1.0")]
public class ScoreboardDamageGraphStyle : IStyleVariant
{
    /// <summary>
    /// Matches the ConfigFileVersion attribute; both move together when the file format changes.
    /// </summary>
    public System.Version FileVersion { get; set; } = new System.Version(1, 0);
    public GlobalPosition Position { get; set; }
    public LayoutStyle Layout { get; set; }
    public ColorStyle Background { get; set; }
    public TextStyle Title { get; set; }
    public TextStyle DamageText { get; set; }
    /// <summary>
    /// LeftBar and RightBar colour the bars of the two sides; Background sits behind them.
    /// </summary>
    public ColorStyle LeftBar { get; set; }
    public ColorStyle RightBar { get; set; }

    /// <summary>
    /// Empty, so a file of any other version is taken as it is.
    /// </summary>
    public void UpdateFileVersion(System.Version previous)
    {
    }

    public ScoreboardDamageGraphStyle()
    {
        Position = new(ContentAlign.BottomCenter, "0px", "0px");
        Layout = new("", "", new("", "", "", ""), "40%", "120px", "");
        Background = new("#000000");
        Title = new("Arial", "700", "14px", color: "#ffffff");
        DamageText = new("Arial", "400", "12px", color: "#ffffff");
        LeftBar = new("#00A2E8");
        RightBar = new("#E84100");
    }
}
