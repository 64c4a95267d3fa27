/*
 * Default styling for one player card in the damage flow view: a two-column grid with the champion
 * portrait on the left and stacked name and damage text on the right. Every property is set by an
 * initializer. A freshly constructed instance therefore carries complete defaults, and
 * System.Text.Json keeps these values for any property a file leaves out.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

public class DamageFlowPlayerStyleV2
{
    /// <summary>
    /// Serialized under the JSON key "_node". The id "damageFlow.player" is the prefix of every
    /// child id in this class.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node(
        "damageFlow.player",
        "Player Node",
        "container");

    /// <summary>
    /// The first grid track, 1.8rem, matches the portrait's 1.8rem width. minmax(0, 1fr) lets the
    /// details column shrink below its content width instead of widening the 9.75rem card.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(
        new LayoutStyleV2(
            "grid",
            ContainerGap: "0.4rem",
            ColumnsTracks: "1.8rem minmax(0, 1fr)",
            AlignItems: "center",
            Padding: "0.15rem 0.25rem"),
        new SizingStyleV2("9.75rem", Height: "2.25rem"),
        Background: new ColorStyleV2("var(--lb-overlay-surface-base)"),
        Border: new BorderStyleV2(new ColorStyleV2("var(--lb-overlay-border-subtle)"), "1px", "solid", "var(--lb-radius-xs)"));

    public ImageElementStyleV2 Portrait { get; set; } = StyleElementDefaultsV2.ImageElement(
        StyleElementDefaultsV2.Node("damageFlow.player.portrait", "Champion Portrait", "container"),
        StyleElementDefaultsV2.Image(
            StyleElementDefaultsV2.Node("damageFlow.player.portrait.image", "Champion Portrait Image", "image"),
            new SizingStyleV2("1.8rem", Height: "1.8rem"),
            "cover",
            "center"),
        StyleElementDefaultsV2.Container(
            null,
            new SizingStyleV2("1.8rem", Height: "1.8rem"),
            Background: new ColorStyleV2("var(--lb-overlay-surface-raised)"),
            Border: new BorderStyleV2(new ColorStyleV2("var(--lb-overlay-border-subtle)"), "1px", "solid", "var(--lb-radius-xs)")));

    /// <summary>
    /// Reuses the recap helper. The null columns become an empty grid template and the omitted
    /// height becomes "auto". The id ends in neither "header" nor "pagination", so the element gets
    /// an empty border and no justifyContent.
    /// </summary>
    public ContainerElementStyleV2 Details { get; set; } = DamageRecapV2.Element(
        "damageFlow.player.details",
        "Player Details",
        "flex",
        null,
        "0.1rem",
        "0px",
        "100%",
        "column",
        null);

    public TextStyleV2 Name { get; set; } = DamageRecapV2.Text(
        "damageFlow.player.name",
        "Player Name",
        "var(--lb-overlay-text-primary)",
        "700",
        "0.75rem");

    /// <summary>
    /// Built directly rather than through DamageRecapV2.Text, so it can use the numeric font
    /// variable and set more text values.
    /// </summary>
    public TextStyleV2 Damage { get; set; } = new(
        StyleElementDefaultsV2.Node("damageFlow.player.damage", "Directional Damage", "text"),
        new ColorStyleV2("var(--lb-overlay-highlight)"),
        "var(--lb-font-numeric)",
        "800",
        "0.8rem",
        "",
        "",
        "",
        "1",
        "-0.01em");
}
