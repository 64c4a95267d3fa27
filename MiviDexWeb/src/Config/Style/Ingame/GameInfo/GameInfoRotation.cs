using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.GameInfo;

/// <summary>
/// The rotating game info panel: the info pages take turns on screen like the L-Frame sponsors.
/// </summary>
[StyleVariant(OutDir = "ingame", TypeIdentifier = nameof(GameInfoRotation), Category = "Global")]
[ConfigFileVersion("1.0")]
public class GameInfoRotation : IStyleVariant
{
    public System.Version FileVersion { get; set; } = new System.Version(1, 0);
    public GlobalPosition Position { get; set; }
    public LayoutStyle Layout { get; set; }
    public ColorStyle Background { get; set; }
    public TextStyle Title { get; set; }
    public TextStyle Text { get; set; }
    /// <summary>
    /// How long each page stays on screen before the next one; 15 means 15 seconds per page.
    /// </summary>
    public float SecondsPerPage { get; set; }
    public TransitionStyle Transition { get; set; }

    public void UpdateFileVersion(System.Version previous)
    {
    }

    public GameInfoRotation()
    {
        Position = new(ContentAlign.TopCenter, "0px", "0px");
        Layout = new("10px", "0px", new("", "", "", ""), "306px", "119px", "center");
        Background = new("#000000");
        Title = new("Arial", "700", "14px", color: "#ffffff");
        Text = new("Arial", "400", "12px", color: "#ffffff");
        SecondsPerPage = 15;
        Transition = new() { Type = TransitionType.Fade, Duration = 0.5f };
    }
}
