/*
 * Defines the style settings for an in-game L-Frame overlay that rotates sponsor images. It holds
 * a fixed-size root container, a sponsor image sized to fill that container, and timing for how
 * long each sponsor shows and how it transitions. Every property starts with a built default, and
 * UpdateFileVersion resets the root container when a file older than 2.1 is loaded.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = StyleOutDir.Ingame, MinimumFeature = NordeTecIPC.LeagueBroadcast.Commands.Feature.None, TypeIdentifier = "LFrameV2", Category = "Global")]
[StyleEditorV2("L-Frame", ["L-Frame"], ReleaseReady = true)]
[ConfigFileVersion("2.1")]
public class LFrameV2 : IStyleVariant
{
    /// <summary>
    /// No initializer, so a freshly constructed instance has null custom CSS.
    /// </summary>
    public string CustomCss { get; set; }

    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("lFrame", "L-Frame", StyleNodeMeta.KindValues.Container);
    public ContainerStyleV2 Container { get; set; } = CreateRootContainer();
    public ImageElementStyleV2 SponsorImage { get; set; } = StyleElementDefaultsV2.ImageElement(
        StyleElementDefaultsV2.Node("lFrame.sponsor", "Sponsor Image", StyleNodeMeta.KindValues.Image),
        StyleElementDefaultsV2.Image(
            StyleElementDefaultsV2.Node("lFrame.sponsor.image", "Sponsor Image", StyleNodeMeta.KindValues.Image),
            new SizingStyleV2(width: "100%", height: "100%"),
            "contain",
            "center"),
        StyleElementDefaultsV2.Container(null, new SizingStyleV2(width: "100%", height: "100%")));
    public float SecondsPerSponsor { get; set; } = 30;
    public TransitionType TransitionType { get; set; } = TransitionType.Fade;
    public float TransitionDurationInSeconds { get; set; } = 0.5f;

    /// <summary>
    /// Holds the same 2.1 as the ConfigFileVersion attribute and the cutoff checked in
    /// UpdateFileVersion.
    /// </summary>
    public System.Version FileVersion { get; set; } = new(2, 1);

    public void UpdateFileVersion(System.Version previous)
    {
        // Files saved at 2.1 or later keep their container. A 2.0 file falls through and loses any
        // container edits, while sponsor image and timing settings stay as loaded.
        if (previous >= new System.Version(2, 1))
            return;

        Container = CreateRootContainer();
    }

    /// <summary>
    /// Both the Container initializer and the migration call this, so each produces the same 306px
    /// by 119px black root.
    /// </summary>
    private static ContainerStyleV2 CreateRootContainer()
        => StyleElementDefaultsV2.Container(
            new LayoutStyleV2("flex", null, null, null, null, null, null, "center", "center", "15px"),
            new SizingStyleV2(width: "306px", height: "119px"),
            new PositionTransformStyleV2("absolute", "", "", "0", "0"),
            new ColorStyleV2("#000000"));
}
