/*
 * Holds CSS custom-property references and small factory helpers that assemble the nested V2 style
 * records for containers, text and images. Box maps a flat set of named options onto the layout,
 * sizing, position, background and border records. Element wraps such a box in a container node,
 * and Fill combines the two. Text and Image build an outer container node plus a child node whose
 * id and label are derived from the parent's. ApplyLabel and ApplyNumeric change an existing
 * TextStyleV2 in place, so they are applied after Text has built one.
 */
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes;

/// <summary>
/// Shared style defaults and element builders for the game-analysis V2 elements.
/// </summary>
internal static class GameAnalysisDefaultsV2
{
    internal const string SurfaceOpaque = "var(--lb-overlay-surface-opaque)";
    internal const string SurfaceBase = "var(--lb-overlay-surface-base)";
    internal const string TextPrimary = "var(--lb-overlay-text-primary)";
    internal const string TextSecondary = "var(--lb-overlay-text-secondary)";
    internal const string TextMuted = "var(--lb-overlay-text-muted)";
    internal const string BorderSubtle = "var(--lb-overlay-border-subtle)";
    internal const string Divider = "var(--lb-overlay-divider)";
    internal const string BrandPrimary = "var(--lb-overlay-brand-primary)";
    /// <summary>
    /// Uses the CSS var() fallback form: if --lb-side-blue is not defined, the browser uses
    /// --lb-overlay-team-blue instead. TeamRed works the same way.
    /// </summary>
    internal const string TeamBlue = "var(--lb-side-blue, var(--lb-overlay-team-blue))";
    internal const string TeamRed = "var(--lb-side-red, var(--lb-overlay-team-red))";
    internal const string NumericFont = "var(--lb-font-numeric)";
    internal const string LabelSpacing = "var(--lb-letter-spacing-label)";

    /// <summary>
    /// Options left at null stay null in LayoutStyleV2, except padding, which becomes "". A null
    /// blur gives an empty filter name; a value such as "8px" yields ("blur", "8px"). A null border
    /// becomes an empty BorderStyleV2. Only position, top and left are exposed, so the other
    /// position fields are always "", and the sixth container argument is always null.
    /// </summary>
    internal static ContainerStyleV2 Box(
        string width,
        string height,
        string layout = "",
        string direction = null,
        string gap = null,
        string padding = null,
        string background = "transparent",
        string columns = null,
        string rows = null,
        string align = null,
        string justify = null,
        BorderStyleV2 border = null,
        AnimationStyleV2 animation = null,
        string blur = null,
        string position = "",
        string top = "",
        string left = "") =>
        new(
            new LayoutStyleV2(layout, direction, columns, rows, gap, null, null, justify, align, padding ?? "", ""),
            new SizingStyleV2(width, "", "", height, "", ""),
            new PositionTransformStyleV2(position, top, "", "", left, "", "", ""),
            new BackgroundStyleV2(new ColorStyleV2(background), blur == null ? "" : "blur", blur),
            border ?? new BorderStyleV2(new ColorStyleV2(), "", "", ""),
            null,
            animation);

    internal static ContainerElementStyleV2 Element(string id, string label, ContainerStyleV2 container) =>
        StyleElementDefaultsV2.ContainerElement(
            StyleElementDefaultsV2.Node(id, label, "container", 0),
            container);

    /// <summary>
    /// Only the size and background are set. For example, Fill("bg", "Background", SurfaceBase)
    /// gives a 100% by 100% box with layout "" and no border or blur.
    /// </summary>
    internal static ContainerElementStyleV2 Fill(string id, string label, string color) =>
        Element(id, label, Box("100%", "100%", background: color));

    /// <summary>
    /// The child node gets the id "{id}.text" and the label "{label} Text", so id "score" with
    /// label "Score" yields "score.text" / "Score Text". The two arguments before letterSpacing are
    /// fixed at "" and "1.1" and cannot be set by callers.
    /// </summary>
    internal static TextElementStyleV2 Text(
        string id,
        string label,
        string color,
        string weight,
        string size,
        string align = "left",
        string family = "var(--lb-global-font)",
        string transform = "",
        string letterSpacing = "") =>
        StyleElementDefaultsV2.TextElement(
            StyleElementDefaultsV2.Node(id, label, "container", 0),
            new TextStyleV2(
                StyleElementDefaultsV2.Node($"{id}.text", $"{label} Text", "text", 0),
                new ColorStyleV2(color),
                family,
                weight,
                size,
                align,
                transform,
                "",
                "1.1",
                letterSpacing));

    /// <summary>
    /// Overwrites size, weight, colour, transform and spacing on the given instance, but leaves
    /// font family and alignment as they were. Any element sharing this TextStyleV2 object sees the
    /// change.
    /// </summary>
    internal static void ApplyLabel(TextStyleV2 text, string size, string color)
    {
        text.FontSize = size;
        text.FontWeight = "700";
        text.TextColor = new ColorStyleV2(color);
        text.TextTransform = "uppercase";
        text.LetterSpacing = LabelSpacing;
    }

    /// <summary>
    /// The colour is always reset to TextPrimary, whatever it was before. Transform and letter
    /// spacing are not touched, so a style that went through ApplyLabel keeps its uppercase and
    /// label spacing.
    /// </summary>
    internal static void ApplyNumeric(TextStyleV2 text, string size, string weight)
    {
        text.FontSize = size;
        text.FontWeight = weight;
        text.FontFamily = NumericFont;
        text.TextColor = new ColorStyleV2(TextPrimary);
    }

    /// <summary>
    /// The image node uses the id "{id}.image". When bordered is true, a separate container with
    /// the same width and height carries a 1px solid BorderSubtle border with the small radius.
    /// When it is false, null is passed and no wrapper style is built.
    /// </summary>
    internal static ImageElementStyleV2 Image(
        string id,
        string label,
        string width,
        string height,
        string fit = "contain",
        bool bordered = false) =>
        StyleElementDefaultsV2.ImageElement(
            StyleElementDefaultsV2.Node(id, label, "container", 0),
            StyleElementDefaultsV2.Image(
                StyleElementDefaultsV2.Node($"{id}.image", $"{label} Image", "image", 0),
                new SizingStyleV2(width, "", "", height, "", ""),
                fit: fit),
            bordered
                ? StyleElementDefaultsV2.Container(
                    sizing: new SizingStyleV2(width, "", "", height, "", ""),
                    border: new BorderStyleV2(new ColorStyleV2(BorderSubtle), "1px", "solid", "var(--lb-radius-sm)"))
                : null);
}
