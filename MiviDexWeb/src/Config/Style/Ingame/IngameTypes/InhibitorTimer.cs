/*
 * Inhibitor timer style variant holding team colours for the left and right sides, plus single and
 * dual layouts. The single and dual parts are excluded from this variant's JSON and start as fresh
 * default instances. UpdateFileVersion applies its steps in order of version threshold.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using NordeTecIPC.LeagueBroadcast.Snapshot;


namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "Inhibitor", Format = StyleVariantFormat.Json,
    Category = "Global")]
[ConfigFileVersion("1.2")]
public class InhibitorTimer : IStyleVariant
{
    public Version FileVersion { get; set; } = new(1, 2);

    public ColorStyle LeftColor { get; set; } = new ColorStyle(Team.Blue);
    public ColorStyle RightColor { get; set; } = new ColorStyle(Team.Red);

    [JsonIgnore]
    public InhibitorTimerSingle Single { get; set; } = new InhibitorTimerSingle();
    [JsonIgnore]
    public InhibitorTimerDual Dual { get; set; } = new InhibitorTimerDual();


    public InhibitorTimer()
    {
    }

    public InhibitorTimer(InhibitorTimerSingle single, InhibitorTimerDual dual, ColorStyle leftColor,
        ColorStyle rightColor)
    {
        Single = single;
        Dual = dual;
        LeftColor = leftColor;
        RightColor = rightColor;
    }

    /// <summary>
    /// Steps are cumulative: previous 1.0 runs both blocks, 1.1 runs only the gap change, and 1.2
    /// or newer changes nothing.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {
        if (previous < new Version(1, 1))
        {
            LeftColor = new ColorStyle(Team.Blue);
            RightColor = new ColorStyle(Team.Red);
        }

        if (previous < new Version(1, 2))
        {
            // This sets the Gap of the timer container itself, not the Gap inside its
            // TimerBarStyle.
            Single.InhibitorTimerTimerContainer.Gap = "10px";
            Dual.InhibitorTimerTimerContainer.Gap = "10px";
        }
    }
}
