/*
 * Default style for the two-sided inhibitor timer, made of an outer container with a "#000000"
 * background and a timer container. The parameterless constructor fills both with fixed defaults,
 * and the other constructor stores the two parts exactly as given. UpdateFileVersion has nothing
 * to migrate at version 1.0.
 */
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "InhibitorDual", Format = StyleVariantFormat.Json,
        Category = "Global")]
public class InhibitorTimerDual : IStyleVariant
{
    public InhibitorTimerContainer InhibitorTimerDualContainer { get; set; }

    public InhibitorTimerTimerContainer InhibitorTimerTimerContainer { get; set; }
    public Version FileVersion { get; set; } = new(1, 0);


    public InhibitorTimerDual()
    {
        InhibitorTimerDualContainer = new InhibitorTimerContainer(
            new LayoutStyle("10px 0px 10px 0px", "0px", new BorderStyle("", "", "", ""), "132px",
                "306px", "center"),
            "#000000");

        // In constructor order this sets Gap to "10px", hides the text and shows the lane and the
        // bar; the single default differs by showing the text.
        InhibitorTimerTimerContainer = new InhibitorTimerTimerContainer(
            new TimerBarStyle("6px", "2vh","3vw",
                new BorderStyle("", "", "", "")),
            new LayoutStyle("0px 10px 0px 10px", "0px", new BorderStyle("", "", "", ""), "50%",
                "100%", "center"), new TextStyle("Arial", "400", "1rem", "center", "#FFFFFF"),
            "10px", false, true, true);
    }

    public InhibitorTimerDual(InhibitorTimerContainer inhibitorTimerDualContainer,
        InhibitorTimerTimerContainer inhibitorTimerTimerContainer)
    {
        InhibitorTimerDualContainer = inhibitorTimerDualContainer;
        InhibitorTimerTimerContainer = inhibitorTimerTimerContainer;
    }

    /// <summary>
    /// No migration steps, so a file from any earlier version keeps its loaded values.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {
    }
}
