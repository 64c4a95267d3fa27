/*
 * Default settings for the ribbon that links two players in the damage flow view: source, target
 * and stroke opacities, plus a thickness range from 2 to 16.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

public class DamageFlowRibbonStyleV2
{
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node(
        "damageFlow.ribbon",
        "Damage Relationship",
        "visualization");

    public float SourceOpacity { get; set; } = 0.82f;
    public float TargetOpacity { get; set; } = 0.24f;
    public float StrokeOpacity { get; set; } = 0.68f;
    public float MinimumThickness { get; set; } = 2f;
    public float MaximumThickness { get; set; } = 16f;
}
