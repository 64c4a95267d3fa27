/*
 * Defines the editable default styling for a smite reaction overlay card: a root container, a body
 * with a round portrait ring, a details column with title, reaction time, grade and result badges
 * and jungler name, and a sponsor strip. Every element default is built at property initialization
 * through the static helpers, which feed StyleElementDefaultsV2 so each node gets a dotted id, an
 * editor label and an order value. UpdateFileVersion reuses those initializers by constructing a
 * fresh instance and copying its element styles over, so these defaults are also what older saved
 * files are reset to.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "SmiteReactionV2", Category = "Objective")]
[StyleEditorV2("Smite Reaction", "SmiteReaction", ReleaseReady = true)]
[ConfigFileVersion("2.1")]
public class SmiteReactionV2 : IStyleVariant
{
    public string? CustomCss { get; set; }

    /// <summary>
    /// Configs saved before 2.1 have every element style replaced with current defaults. For
    /// example, previous 2.0 is reset, while 2.1 or 2.2 returns untouched. CustomCss,
    /// DurationInSeconds and FileVersion are not among the copied properties, so they keep whatever
    /// the loaded file held.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {
        if (previous >= new Version(2, 1))
            return;

        var defaults = new SmiteReactionV2();
        Node = defaults.Node;
        Container = defaults.Container;
        Body = defaults.Body;
        PortraitRing = defaults.PortraitRing;
        Portrait = defaults.Portrait;
        Content = defaults.Content;
        Eyebrow = defaults.Eyebrow;
        ReactionTime = defaults.ReactionTime;
        Badges = defaults.Badges;
        EarlyBadge = defaults.EarlyBadge;
        PerfectBadge = defaults.PerfectBadge;
        GreatBadge = defaults.GreatBadge;
        AverageBadge = defaults.AverageBadge;
        SlowBadge = defaults.SlowBadge;
        SecuredBadge = defaults.SecuredBadge;
        MissedBadge = defaults.MissedBadge;
        PlayerName = defaults.PlayerName;
        Sponsor = defaults.Sponsor;
        SponsorLabel = defaults.SponsorLabel;
        SponsorLogo = defaults.SponsorLogo;
    }

    /// <summary>
    /// Builds the root card container: a flex column placed absolutely, with a translucent black
    /// fill and a thin faint border. The position values follow the argument order the spawn timer
    /// passes as top, right, bottom and left. That gives 7rem and 8rem to the first two and leaves
    /// the other two empty.
    /// </summary>
    private static ContainerStyleV2 CreateRoot() => StyleElementDefaultsV2.Container(
        new LayoutStyleV2("flex", "column", null, null, null, null, null, null, "center"),
        null,
        new PositionTransformStyleV2("absolute", "7rem", "8rem", "", "", "40"),
        new ColorStyleV2("#000000CC"),
        new BorderStyleV2(new ColorStyleV2("#FFFFFF14"), "1px", "solid", "0.375rem")
    );

    /// <summary>
    /// Wraps a text style in a text element. The element node gets the given id and label, and its
    /// inner text node appends ".text" and " Text", so "smiteReaction.eyebrow" yields
    /// "smiteReaction.eyebrow.text" labelled "Title Text". All text uses the global font variable.
    /// Order defaults to 0, lineHeight to empty and the container to null.
    /// </summary>
    private static TextElementStyleV2 CreateText(string id, string label, string color, string weight, string size, string lineHeight = "", int order = 0, ContainerStyleV2? container = null) => StyleElementDefaultsV2.TextElement(
        StyleElementDefaultsV2.Node(id, label, "text", order),
        new TextStyleV2(StyleElementDefaultsV2.Node(id + ".text", label + " Text", "text"), new ColorStyleV2(color), "var(--lb-global-font)", weight, size, lineHeight: lineHeight),
        container
    );

    /// <summary>
    /// Builds one result badge with fixed bold small lettering on a small rounded background; only
    /// id, label, colors and order vary. The id is prefixed, so "early" becomes
    /// "smiteReaction.badges.early" with the text node "smiteReaction.badges.early.text".
    /// </summary>
    private static TextElementStyleV2 CreateBadge(string id, string label, string color, string background, int order) => StyleElementDefaultsV2.TextElement(
        StyleElementDefaultsV2.Node("smiteReaction.badges." + id, label, "text", order),
        new TextStyleV2(StyleElementDefaultsV2.Node("smiteReaction.badges." + id + ".text", label + " Text", "text"), new ColorStyleV2(color), "var(--lb-global-font)", "700", "0.6875rem", lineHeight: "", letterSpacing: "0.05em"),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("", null, null, null, null, null, null, null, null, "0.125rem 0.375rem"), null, null, new ColorStyleV2(background), new BorderStyleV2(new ColorStyleV2("transparent"), "", "", "0.125rem"))
    );

    /// <summary>
    /// Serialized under the key "_node" rather than the property name.
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta Node { get; set; } = StyleElementDefaultsV2.Node("smiteReaction", "Smite Reaction", "container");

    public ContainerStyleV2 Container { get; set; } = CreateRoot();

    public ContainerElementStyleV2 Body { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("smiteReaction.body", "Card Body", "container"),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", null, null, null, "0.75rem", null, null, null, "center", "0.75rem 1rem"), new SizingStyleV2("", "16rem", "", "", "", ""))
    );

    public ContainerElementStyleV2 PortraitRing { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("smiteReaction.portraitRing", "Reaction Ring", "container"),
        StyleElementDefaultsV2.Container(
            new LayoutStyleV2("flex", null, null, null, null, null, null, "center", "center", "0.1875rem"),
            new SizingStyleV2("3.5rem", "", "", "3.5rem", "", ""),
            null,
            new ColorStyleV2("#FFFFFF14"),
            new BorderStyleV2(new ColorStyleV2("transparent"), "", "", "50%")
        )
    );

    /// <summary>
    /// The image is sized at 100% of its 3.125rem container and fitted with cover. The container's
    /// 50% radius makes it round inside the 3.5rem ring.
    /// </summary>
    public ImageElementStyleV2 Portrait { get; set; } = StyleElementDefaultsV2.ImageElement(
        StyleElementDefaultsV2.Node("smiteReaction.portrait", "Jungler Portrait", "image"),
        StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node("smiteReaction.portrait.image", "Jungler Portrait Image", "image"), new SizingStyleV2("100%", "", "", "100%", "", ""), "cover"),
        StyleElementDefaultsV2.Container(null, new SizingStyleV2("3.125rem", "", "", "3.125rem", "", ""), null, null, new BorderStyleV2(new ColorStyleV2("transparent"), "", "", "50%"))
    );

    public ContainerElementStyleV2 Content { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("smiteReaction.content", "Reaction Details", "container", 1),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", "column", null, null, "0.125rem"))
    );

    public TextElementStyleV2 Eyebrow { get; set; } = CreateText("smiteReaction.eyebrow", "Title", "#FFFFFFD9", "700", "0.75rem", "1");

    public TextElementStyleV2 ReactionTime { get; set; } = CreateText("smiteReaction.time", "Reaction Time", "#FFFFFF", "700", "1.5rem", "1", 1, StyleElementDefaultsV2.Container(new LayoutStyleV2("", null, null, null, null, null, null, null, null, "0.25rem 0 0")));

    public ContainerElementStyleV2 Badges { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("smiteReaction.badges", "Result Badges", "container", 2),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", null, null, null, "0.5rem", null, null, null, "center", "", "0.125rem 0 0"))
    );

    /// <summary>
    /// Badge order runs from 0 through 6 among the badge children. Each background is the text
    /// color with an extra hex alpha pair appended, for example "#4CAF50" becomes "#4CAF5020".
    /// Secured and Missed append "1F" instead of "20".
    /// </summary>
    public TextElementStyleV2 EarlyBadge { get; set; } = CreateBadge("early", "Early Grade", "#E84057", "#E8405720", 0);
    public TextElementStyleV2 PerfectBadge { get; set; } = CreateBadge("perfect", "Perfect Grade", "#4CAF50", "#4CAF5020", 1);
    public TextElementStyleV2 GreatBadge { get; set; } = CreateBadge("great", "Great Grade", "#4CAF50", "#4CAF5020", 2);
    public TextElementStyleV2 AverageBadge { get; set; } = CreateBadge("average", "Average Grade", "#FFC107", "#FFC10720", 3);
    public TextElementStyleV2 SlowBadge { get; set; } = CreateBadge("slow", "Slow Grade", "#E84057", "#E8405720", 4);
    public TextElementStyleV2 SecuredBadge { get; set; } = CreateBadge("secured", "Secured Result", "#4CAF50", "#4CAF501F", 5);
    public TextElementStyleV2 MissedBadge { get; set; } = CreateBadge("missed", "Missed Result", "#E84057", "#E840571F", 6);

    public TextElementStyleV2 PlayerName { get; set; } = CreateText("smiteReaction.player", "Jungler Name", "#FFFFFFD9", "400", "0.75rem", "", 3, StyleElementDefaultsV2.Container(new LayoutStyleV2("", null, null, null, null, null, null, null, null, "", "0.25rem 0 0")));

    public ContainerElementStyleV2 Sponsor { get; set; } = StyleElementDefaultsV2.ContainerElement(
        StyleElementDefaultsV2.Node("smiteReaction.sponsor", "Sponsor Strip", "container", 1),
        StyleElementDefaultsV2.Container(new LayoutStyleV2("flex", null, null, null, "0.5rem", null, null, null, "center", "0 0 0.5rem"))
    );

    public TextElementStyleV2 SponsorLabel { get; set; } = CreateText("smiteReaction.sponsor.label", "Sponsor Label", "#FFFFFF", "700", "0.5rem", "1.25rem");

    public ImageElementStyleV2 SponsorLogo { get; set; } = StyleElementDefaultsV2.ImageElement(
        StyleElementDefaultsV2.Node("smiteReaction.sponsor.logo", "Sponsor Logo", "image", 1),
        StyleElementDefaultsV2.Image(StyleElementDefaultsV2.Node("smiteReaction.sponsor.logo.image", "Sponsor Logo Image", "image"), new SizingStyleV2("", "", "", "1.25rem", "", ""), "contain")
    );

    /// <summary>
    /// Default display time is 8 seconds; UpdateFileVersion does not reset it.
    /// </summary>
    public float DurationInSeconds { get; set; } = 8;

    /// <summary>
    /// Matches the ConfigFileVersion attribute value 2.1, the threshold UpdateFileVersion checks
    /// against.
    /// </summary>
    public Version FileVersion { get; set; } = new(2, 1);
}
