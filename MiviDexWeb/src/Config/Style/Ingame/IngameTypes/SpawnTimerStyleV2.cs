/*
 * Defines the version 2 baron and dragon spawn timer overlays as two mirrored instances of one
 * layout built by CreateTimer. Each timer is a SpawnTimerV2 holding a node, an absolutely
 * positioned root row, an icon element and a text info element, with child node ids derived from
 * the timer id. The mirror flag alone flips the row direction, the rounded corner and the node
 * order.
 */
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "SpawnTimerV2", Category = "Global")]
[StyleEditorV2("Spawn Timer", "SpawnTimer", ReleaseReady = true)]
[ConfigFileVersion("2.0")]
public class SpawnTimerStyleV2 : IStyleVariant
{
    /// <summary>
    /// No migration step exists for this type, so any loaded file keeps its stored values.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {
    }

    /// <summary>
    /// Mirrored timers reverse the row so icon and info swap sides, round the opposite bottom
    /// corner, and get node order 1 instead of 0. Sides passed as null are left unset, so Baron
    /// anchors top and left while Dragon anchors top and right.
    /// </summary>
    private static SpawnTimerV2 CreateTimer(string id, string label, bool mirror, string top, string? right, string? bottom, string? left)
    {
        // In CSS corner order (top-left, top-right, bottom-right, bottom-left), the mirrored value
        // rounds only the bottom-left corner and the other value only the bottom-right.
        var outerRadius = mirror
            ? "0 0 0 var(--lb-radius-sm)"
            : "0 0 var(--lb-radius-sm) 0";

        // The first direction uses the enter easing and slow duration with a 1.5rem slide, and the
        // second the exit easing and normal duration with 1rem.
        var animation = new AnimationStyleV2(
            new AnimationDirectionStyleV2(true, "slide", "up", "var(--lb-duration-slow)", "0s", "var(--lb-easing-enter)", "1.5rem", "", "", "0.001"),
            new AnimationDirectionStyleV2(true, "slide", "up", "var(--lb-duration-normal)", "0s", "var(--lb-easing-exit)", "1rem", "", "", "0.001")
        );

        var root = StyleElementDefaultsV2.Container(
            new LayoutStyleV2("flex", mirror ? "row-reverse" : "row", null, null, "2px", null, null, null, "stretch"),
            new SizingStyleV2("", "", "", "2.5rem", "", ""),
            new PositionTransformStyleV2("absolute", top, right, bottom, left),
            new ColorStyleV2("var(--lb-overlay-surface-strong)"),
            new BorderStyleV2(new ColorStyleV2("var(--lb-overlay-border-strong)"), "1px", "solid", outerRadius),
            new ShadowStyleV2(true, new ColorStyleV2("#000000A3"), "0", "0.125rem", "0.75rem", "0", false),
            animation
        );

        var icon = StyleElementDefaultsV2.Container(
            new LayoutStyleV2("flex", null, null, null, null, null, null, "center", "center", "var(--lb-space-3)"),
            new SizingStyleV2("2.5rem", "", "", "100%", "", ""),
            null,
            new ColorStyleV2("var(--lb-overlay-surface-raised)")
        );

        var image = StyleElementDefaultsV2.Image(
            StyleElementDefaultsV2.Node(id + ".icon.image", "Objective Icon", "image"),
            new SizingStyleV2("1.5rem", "", "", "1.5rem", "", ""),
            "contain"
        );

        var info = StyleElementDefaultsV2.Container(
            new LayoutStyleV2("flex", null, null, null, null, null, null, "center", "center", "0 var(--lb-space-5)"),
            new SizingStyleV2("", "3.5rem", "", "100%", "", ""),
            null,
            new ColorStyleV2("var(--lb-overlay-surface-base)")
        );

        var text = StyleElementDefaultsV2.Text(
            StyleElementDefaultsV2.Node(id + ".info.text", "Timer Text", "text"),
            new ColorStyleV2("var(--lb-overlay-text-primary)"),
            "var(--lb-font-numeric)",
            "800",
            "1.05rem",
            "center",
            "1"
        );
        // Letter spacing is set on the returned text style after creation rather than through the
        // helper call.
        text.LetterSpacing = "-0.02em";

        // Child ids append ".icon" and ".info", so "baron" yields "baron.icon",
        // "baron.icon.image", "baron.info" and "baron.info.text". The info node gets order 1.
        return new SpawnTimerV2(
            StyleElementDefaultsV2.Node(id, label, "container", mirror ? 1 : 0),
            root,
            new ImageElementStyleV2(StyleElementDefaultsV2.Node(id + ".icon", "Icon Container", "container"), icon, image),
            new TextElementStyleV2(StyleElementDefaultsV2.Node(id + ".info", "Timer Container", "container", 1), info, text)
        );
    }

    public SpawnTimerV2 Baron { get; set; } = CreateTimer("baron", "Baron Timer", false, "0px", null, null, "0px");

    public SpawnTimerV2 Dragon { get; set; } = CreateTimer("dragon", "Dragon Timer", true, "0px", "0px", null, null);

    public Version FileVersion { get; set; } = new(2, 0);
}

public class SpawnTimerV2
{
    public SpawnTimerV2(StyleNodeMeta node, ContainerStyleV2 container, ImageElementStyleV2 icon, TextElementStyleV2 info)
    {
        Node = node;
        Container = container;
        Icon = icon;
        Info = info;
    }

    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; }
    public ContainerStyleV2 Container { get; set; }
    public ImageElementStyleV2 Icon { get; set; }

    public TextElementStyleV2 Info { get; set; }
}
