/*
 * Shorthand builders for text and box style elements, each a container node with order 0. Text
 * wraps an inner text node whose id appends ".text" and whose label appends " Text", so
 * Text("a.b", "Score", ...) yields ids a.b and a.b.text. Box passes its optional background, null
 * when omitted, straight to the container.
 */
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

internal static class InfoAnalyticsDefaultsV2
{
    public static TextElementStyleV2 Text(
        string id,
        string label,
        string color,
        string weight,
        string size,
        string alignment = "left")
    {
        return StyleElementDefaultsV2.TextElement(
            StyleElementDefaultsV2.Node(id, label, "container", 0),
            StyleElementDefaultsV2.Text(
                StyleElementDefaultsV2.Node(id + ".text", label + " Text", "text", 0),
                new ColorStyleV2(color),
                fontWeight: weight,
                fontSize: size,
                textAlign: alignment));
    }

    public static ContainerElementStyleV2 Box(string id, string label, LayoutStyleV2 layout, ColorStyleV2 background = null)
    {
        return StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node(id, label, "container", 0),
            StyleElementDefaultsV2.Container(layout, background: background));
    }
}
