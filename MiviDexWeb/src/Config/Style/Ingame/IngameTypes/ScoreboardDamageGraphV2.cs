using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using NordeTecIPC.LeagueBroadcast.Commands;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

/// <summary>
/// The damage bars under the scoreboard for the V2 editor, one bar a player, coloured by side.
/// </summary>
[StyleVariant(OutDir = "ingame", MinimumFeature = Feature.None, TypeIdentifier = "ScoreboardDamageGraphV2", Category = "Graphs")]
[StyleEditorV2("Scoreboard Damage Graph", "ScoreboardDamageGraph")]
[ConfigFileVersion("1.0")]
public class ScoreboardDamageGraphV2 : IStyleVariant
{
    /// <summary>
    /// Serialised under "_node", not under the property name, so the editor's node metadata sits
    /// apart from the style fields.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("scoreboardDamageGraph", "Scoreboard Damage Graph");
    /// <summary>
    /// Default box: 40% wide and 120px tall, absolutely positioned, with a black colour.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(
        new LayoutStyleV2("flex", null, null, null, null, null, null, "end", "center", "0.5rem"),
        new SizingStyleV2(width: "40%", height: "120px"),
        new PositionTransformStyleV2("absolute", "", "", "0", "0"),
        new ColorStyleV2("#000000"));
    /// <summary>
    /// Bar colours come from the side CSS variables, so a theme that redefines those variables
    /// recolours the bars without editing this style.
    /// </summary>
    public ColorStyleV2 BlueBar { get; set; } = new("var(--lb-side-blue)");
    public ColorStyleV2 RedBar { get; set; } = new("var(--lb-side-red)");
    public string? CustomCss { get; set; }

    public System.Version FileVersion { get; set; } = new System.Version(1, 0);

    /// <summary>
    /// No migration steps exist for this type, so a file of any earlier version loads unchanged.
    /// </summary>
    public void UpdateFileVersion(System.Version previous)
    {
    }
}
