using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Ingame.GameInfo;

/// <summary>
/// The rotating game info panel for the V2 editor; the pages rotate like the L-Frame sponsors.
/// </summary>
[StyleVariant(OutDir = StyleOutDir.Ingame, MinimumFeature = NordeTecIPC.LeagueBroadcast.Commands.Feature.None, TypeIdentifier = "GameInfoRotationV2", Category = "Global")]
[StyleEditorV2("Game Info", ["Game Info"])]
[ConfigFileVersion("1.0")]
public class GameInfoRotationV2 : IStyleVariant
{
    public string CustomCss { get; set; } = "";

    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("gameInfo", "Game Info", StyleNodeMeta.KindValues.Container);
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(
        new LayoutStyleV2("flex", null, null, null, null, null, null, "center", "center", "10px"),
        new SizingStyleV2(width: "306px", height: "119px"),
        new PositionTransformStyleV2("absolute", "0", "", "", "0"),
        new ColorStyleV2("#000000"));
    /// <summary>
    /// Time each info page stays on screen before the next one.
    /// </summary>
    public float SecondsPerPage { get; set; } = 15;
    public TransitionType TransitionType { get; set; } = TransitionType.Fade;
    public float TransitionDurationInSeconds { get; set; } = 0.5f;

    public System.Version FileVersion { get; set; } = new(1, 0);

    public void UpdateFileVersion(System.Version previous)
    {
    }
}
