/*
 * Defines the saved style for a kill feed overlay. An outer container stacks the entries in a
 * column, and each entry holds an accent strip, an assister group and four icons. Defaults come
 * from property initializers. Older saved files are upgraded by UpdateFileVersion, which runs, in
 * ascending order, every step whose threshold is above the loaded version, so a 2.0 file passes
 * through all four steps. The Legacy properties only receive old JSON keys: migration copies their
 * values into the current structure and then nulls them. Most steps replace a value only when it
 * still equals an old default, so user edits survive.
 */
using System;
using System.Linq;
using System.Text.Json.Serialization;
using MiviDex.Common;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

/// <summary>
/// The "2.4" version here matches the FileVersion default and the value UpdateFileVersion writes at
/// the end.
/// </summary>
[StyleVariant(OutDir = "ingame", MinimumFeature = Feature.KILL_EVENTS, TypeIdentifier = "KillFeedV2", Category = "Global")]
[StyleEditorV2("Kill Feed", ["KillFeed"], ReleaseReady = true)]
[ConfigFileVersion("2.4")]
public class KillFeedV2 : IStyleVariant
{
    public string? CustomCss { get; set; }
    /// <summary>
    /// Filled only from the old "blueBackground" key. Because of WhenWritingNull, the key drops out
    /// of saved JSON once the 2.1 step sets this to null. The other Legacy properties below work
    /// the same way.
    /// </summary>
    [TsIgnore]
    [JsonPropertyName("blueBackground")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? LegacyBlueBackground { get; set; }
    [TsIgnore]
    [JsonPropertyName("redBackground")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? LegacyRedBackground { get; set; }
    [TsIgnore]
    [JsonPropertyName("neutralBackground")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? LegacyNeutralBackground { get; set; }
    /// <summary>
    /// Pre-2.1 files kept the assister group and the icons at the top level. The 2.1 step moves
    /// them onto Entry.
    /// </summary>
    [TsIgnore]
    [JsonPropertyName("assisters")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ContainerElementStyleV2? LegacyAssisters { get; set; }
    [TsIgnore]
    [JsonPropertyName("assisterIcon")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ImageElementStyleV2? LegacyAssisterIcon { get; set; }
    [TsIgnore]
    [JsonPropertyName("killerIcon")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ImageElementStyleV2? LegacyKillerIcon { get; set; }
    [TsIgnore]
    [JsonPropertyName("killIcon")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ImageElementStyleV2? LegacyKillIcon { get; set; }
    [TsIgnore]
    [JsonPropertyName("victimIcon")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ImageElementStyleV2? LegacyVictimIcon { get; set; }

    /// <summary>
    /// The steps depend on their order. For example, an entry gap of "6.4px" in a 2.0 file becomes
    /// "4px" in the 2.1 step, which lets the 2.3 step recognise it and turn it into "6px". In the
    /// same way, a padding of "6.4px 8px" ends as "6px", and a background of "#07101AEF" ends as
    /// the glass surface variable. Running the steps out of order would leave these values
    /// half-migrated.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {
        if (previous < new Version(2, 1))
        {
            // A legacy color equal to its old default is skipped. So an untouched file, such as
            // one with blue at "#0B3150F2", keeps the new team color variable in the blue accent
            // variant.
            MigrateLegacyAccent("blue", LegacyBlueBackground, "#0B3150F2");
            MigrateLegacyAccent("red", LegacyRedBackground, "#4A1820F2");
            MigrateLegacyAccent("neutral", LegacyNeutralBackground, "#202733F2");
            LegacyBlueBackground = null;
            LegacyRedBackground = null;
            LegacyNeutralBackground = null;

            // When a legacy value is null, the current Entry default stays. For the icons, only
            // the Image part of the old element style is kept, and the rest of it is dropped.
            Entry.Assisters = LegacyAssisters ?? Entry.Assisters;
            Entry.AssisterIcon = LegacyAssisterIcon?.Image ?? Entry.AssisterIcon;
            Entry.KillerIcon = LegacyKillerIcon?.Image ?? Entry.KillerIcon;
            Entry.KillIcon = LegacyKillIcon?.Image ?? Entry.KillIcon;
            Entry.VictimIcon = LegacyVictimIcon?.Image ?? Entry.VictimIcon;
            LegacyAssisters = null;
            LegacyAssisterIcon = null;
            LegacyKillerIcon = null;
            LegacyKillIcon = null;
            LegacyVictimIcon = null;

            // Width and gap on the outer container change only if they still hold the old
            // defaults.
            if (Container.Sizing.Width == "352px")
            {
                Container.Sizing.Width = "13vw";
            }

            if (Container.Layout.Gap == "5.6px")
            {
                Container.Layout.Gap = "4px";
            }

            // Only fills in a missing animation. An animation that is already set is kept as it
            // is.
            Container.Animation ??= CreateEntryAnimation();

            Entry.ApplyNewDefaultsToLegacyValues();
        }

        if (previous < new Version(2, 2))
        {
            ApplyV1PositioningDefaults();
        }

        if (previous < new Version(2, 3))
        {
            Entry.ApplySpacedGlassDefaults();
        }

        if (previous < new Version(2, 4))
        {
            // FoldLegacyAccent has no old-default check. Any non-blank background on an
            // entry-level legacy accent overwrites whatever the 2.1 step wrote into the same
            // variant.
            FoldLegacyAccent("blue", Entry.LegacyBlueTeamAccent);
            FoldLegacyAccent("red", Entry.LegacyRedTeamAccent);
            FoldLegacyAccent("neutral", Entry.LegacyNeutralAccent);
            Entry.LegacyBlueTeamAccent = null;
            Entry.LegacyRedTeamAccent = null;
            Entry.LegacyNeutralAccent = null;
        }

        // Always stamps 2.4, even when previous is already 2.4 or newer and no step ran.
        FileVersion = new Version(2, 4);
    }

    /// <summary>
    /// Each value is set only if it is blank. Bottom is also set only when top still has its
    /// default of "33vh". This matches the current container defaults, so a fresh config and a
    /// migrated one end up with the same positioning.
    /// </summary>
    private void ApplyV1PositioningDefaults()
    {
        if (Container.PositionTransform.Top == "33vh" && string.IsNullOrWhiteSpace(Container.PositionTransform.Bottom))
        {
            Container.PositionTransform.Bottom = "0px";
        }

        if (string.IsNullOrWhiteSpace(Container.Layout.Margin))
        {
            Container.Layout.Margin = "auto 0";
        }

        if (string.IsNullOrWhiteSpace(Container.Sizing.Height))
        {
            Container.Sizing.Height = "fit-content";
        }
    }

    /// <summary>
    /// Returns a new instance on every call, so the default container and each migrated container
    /// get their own object. The two direction settings differ only in duration, easing and
    /// distance (16px against 12px).
    /// </summary>
    private static AnimationStyleV2 CreateEntryAnimation()
    {
        return new AnimationStyleV2(
            new AnimationDirectionStyleV2(
                Enabled: true,
                Type: "slide",
                Direction: "right",
                Duration: "var(--lb-duration-normal)",
                Delay: "0s",
                Easing: "var(--lb-easing-enter)",
                Distance: "16px",
                Scale: string.Empty,
                InitialScale: string.Empty,
                InitialOpacity: "0",
                TransformOrigin: string.Empty,
                StaggerDelay: string.Empty
            ),
            new AnimationDirectionStyleV2(
                Enabled: true,
                Type: "slide",
                Direction: "right",
                Duration: "var(--lb-duration-fast)",
                Delay: "0s",
                Easing: "var(--lb-easing-exit)",
                Distance: "12px",
                Scale: string.Empty,
                InitialScale: string.Empty,
                InitialOpacity: "0",
                TransformOrigin: string.Empty,
                StaggerDelay: string.Empty
            )
        );
    }

    /// <summary>
    /// The comparison ignores case, so "#0b3150f2" also counts as the untouched default and is
    /// skipped.
    /// </summary>
    private void MigrateLegacyAccent(string key, string? legacyColor, string legacyDefault)
    {
        if (!string.IsNullOrWhiteSpace(legacyColor)
            && !string.Equals(legacyColor, legacyDefault, StringComparison.OrdinalIgnoreCase))
        {
            SetAccentVariantColor(key, legacyColor);
        }
    }

    /// <summary>
    /// A null legacy value gives a null color, which SetAccentVariantColor ignores, so a missing
    /// old accent leaves the variant alone.
    /// </summary>
    private void FoldLegacyAccent(string key, ContainerElementStyleV2? legacy)
    {
        SetAccentVariantColor(key, legacy?.Container.Background.Color.Color);
    }

    /// <summary>
    /// Blank colors are ignored. The variant is found by exact, case-sensitive key match against
    /// the keys CreateAccent defines. If Colors is null or no key matches, nothing changes.
    /// </summary>
    private void SetAccentVariantColor(string key, string? color)
    {
        if (string.IsNullOrWhiteSpace(color))
        {
            return;
        }

        var variant = Entry.Accent.Container.Background.Colors?.FirstOrDefault(c => c.Key == key);
        if (variant != null)
        {
            variant.Color.Color = color;
        }
    }

    /// <summary>
    /// Written to JSON as "_node".
    /// </summary>
    [JsonPropertyName("_node")]
    public StyleNodeMeta? Node { get; set; } = StyleElementDefaultsV2.Node(
        id: "killFeed",
        name: "Kill Feed",
        role: "container",
        order: 0
    );

    /// <summary>
    /// These defaults equal the targets of the 2.1 and 2.2 steps: width 13vw, gap 4px, margin "auto
    /// 0", height fit-content, top 33vh with bottom 0px, plus an animation. A new config therefore
    /// needs no upgrade.
    /// </summary>
    public ContainerStyleV2 Container { get; set; } = StyleElementDefaultsV2.Container(
        layout: new LayoutStyleV2(
            "flex",
            "column",
            null,
            null,
            "4px",
            null,
            null,
            null,
            "flex-end",
            "",
            "auto 0"
        ),
        sizing: new SizingStyleV2(
            width: "13vw",
            minWidth: "",
            maxWidth: "",
            height: "fit-content",
            minHeight: "",
            maxHeight: ""
        ),
        positionTransform: new PositionTransformStyleV2(
            "absolute",
            "33vh",
            "5vw",
            "0px",
            "",
            "20",
            "",
            ""
        ),
        color: null,
        border: null,
        shadow: null,
        animation: CreateEntryAnimation()
    );

    public KillFeedEntryV2 Entry { get; set; } = new KillFeedEntryV2();
    /// <summary>
    /// The limits are 6000 ms, which is six seconds per event, and three events at most.
    /// </summary>
    public int MaxEventDurationInMs { get; set; } = 6000;
    public int MaxEventsToShow { get; set; } = 3;
    /// <summary>
    /// Defaults to the current version, so a newly built style counts as up to date.
    /// </summary>
    public Version FileVersion { get; set; } = new Version(2, 4);
}

/// <summary>
/// A single feed entry. It is itself a container element and owns the accent strip, the assister
/// group and the four icon styles placed in its grid.
/// </summary>
public class KillFeedEntryV2 : ContainerElementStyleV2
{
    /// <summary>
    /// Each entry gets its own accent, built with the blue, red and neutral variants that the
    /// migrations write into.
    /// </summary>
    public ContainerElementStyleV2 Accent { get; set; } = CreateAccent();
    public ContainerElementStyleV2 Assisters { get; set; } = StyleElementDefaultsV2.ContainerElement(
        node: StyleElementDefaultsV2.Node(
            id: "killFeed.entry.assisters",
            name: "Assisters",
            role: "container",
            order: 3
        ),
        container: StyleElementDefaultsV2.Container(
            layout: new LayoutStyleV2(
                "flex",
                null,
                null,
                null,
                "4px",
                null,
                null,
                "flex-end",
                "center",
                "",
                ""
            ),
            sizing: new SizingStyleV2(
                width: "100%",
                minWidth: "",
                maxWidth: "",
                height: "100%",
                minHeight: "",
                maxHeight: ""
            ),
            positionTransform: null,
            color: null,
            border: null,
            shadow: null,
            animation: null
        )
    );
    /// <summary>
    /// Assister icons default to 2.5vh, smaller than the 3.5vh of the killer and victim icons. The
    /// order values 4 to 7 follow the assister group's 3.
    /// </summary>
    public ImageStyleV2 AssisterIcon { get; set; } = CreateChampionIcon(
        id: "assister",
        name: "Assister Icon",
        size: "2.5vh",
        order: 4
    );
    public ImageStyleV2 KillerIcon { get; set; } = CreateChampionIcon(
        id: "killer",
        name: "Killer Icon",
        size: "3.5vh",
        order: 5
    );
    /// <summary>
    /// Unlike the champion icons, this one uses "contain" and has fixed SVG content, so it is not
    /// cropped.
    /// </summary>
    public ImageStyleV2 KillIcon { get; set; } = StyleElementDefaultsV2.Image(
        node: StyleElementDefaultsV2.Node(
            id: "killFeed.entry.killIcon",
            name: "Kill Icon",
            role: "image",
            order: 6
        ),
        sizing: new SizingStyleV2(
            width: "2vh",
            minWidth: "",
            maxWidth: "",
            height: "2vh",
            minHeight: "",
            maxHeight: ""
        ),
        objectFit: "contain",
        objectPosition: "center",
        content: new[] { new ImageContentStyleV2("style/ingame/killfeed/Kills.svg") }
    );
    public ImageStyleV2 VictimIcon { get; set; } = CreateChampionIcon(
        id: "victim",
        name: "Victim Icon",
        size: "3.5vh",
        order: 7
    );

    /// <summary>
    /// The grid columns line up with the children: 2px for the accent width, a flexible column,
    /// 3.5vh for the killer icon, 2vh for the kill icon and 3.5vh for the victim icon. If an icon
    /// size changes, the matching column should change with it.
    /// </summary>
    public KillFeedEntryV2() : base(
        node: StyleElementDefaultsV2.Node(
            id: "killFeed.entry",
            name: "Kill Entry",
            role: "container",
            order: 0
        ),
        container: StyleElementDefaultsV2.Container(
            layout: new LayoutStyleV2(
                "grid",
                null,
                "2px minmax(0, 1fr) 3.5vh 2vh 3.5vh",
                null,
                "6px",
                null,
                null,
                null,
                "center",
                "6px",
                ""
            ),
            sizing: new SizingStyleV2(
                width: "13vw",
                minWidth: "",
                maxWidth: "",
                height: "5vh",
                minHeight: "",
                maxHeight: ""
            ),
            positionTransform: null,
            color: new ColorStyleV2("var(--lb-overlay-surface-glass)"),
            border: new BorderStyleV2(
                color: new ColorStyleV2("var(--lb-overlay-border-subtle)"),
                width: "1px",
                style: "solid",
                radius: "4px"
            ),
            shadow: new ShadowStyleV2(
                true,
                new ColorStyleV2("rgb(0 0 0 / 38%)"),
                "0", "4px", "12px"
            ),
            animation: null
        )) { }

    /// <summary>
    /// Filled only from pre-2.4 files. The 2.4 step copies their background colors into Accent and
    /// then nulls them.
    /// </summary>
    [TsIgnore]
    [JsonPropertyName("blueTeamAccent")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ContainerElementStyleV2? LegacyBlueTeamAccent { get; set; }
    [TsIgnore]
    [JsonPropertyName("redTeamAccent")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ContainerElementStyleV2? LegacyRedTeamAccent { get; set; }
    [TsIgnore]
    [JsonPropertyName("neutralAccent")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ContainerElementStyleV2? LegacyNeutralAccent { get; set; }

    /// <summary>
    /// Every check is an exact string match against an old default, so any customized value is left
    /// as it is. In the shown code, only the 2.1 step calls this.
    /// </summary>
    public void ApplyNewDefaultsToLegacyValues()
    {
        if (Container.Sizing.Width == "352px")
        {
            Container.Sizing.Width = "13vw";
        }

        if (Container.Sizing.Height == "68px")
        {
            Container.Sizing.Height = "5vh";
        }

        if (Container.Layout.GridColumns == "minmax(0, 1fr) 52px 2rem 52px")
        {
            Container.Layout.GridColumns = "2px minmax(0, 1fr) 3.5vh 2vh 3.5vh";
        }

        if (Container.Layout.Gap == "6.4px")
        {
            Container.Layout.Gap = "4px";
        }

        if (Container.Layout.Padding == "6.4px 8px")
        {
            Container.Layout.Padding = "4px";
        }

        // This sets the base surface. The later 2.3 step moves it on to the glass surface, so a
        // 2.0 file ends at glass.
        if (Container.Background.Color.Color == "#07101AEF")
        {
            Container.Background.Color.Color = "var(--lb-overlay-surface-base)";
        }

        if (Container.Border.Color.Color == "#FFFFFF24")
        {
            Container.Border.Color.Color = "var(--lb-overlay-border-subtle)";
        }

        if (Container.Border.Radius == "4.8px")
        {
            Container.Border.Radius = "4px";
        }

        // The shadow is touched only when its color is the old value. In that case the offset and
        // blur are replaced too, whatever they held.
        var shadows = Container.Shadows;
        var shadowColor = shadows?.Color;
        if (shadows != null && shadowColor?.Color == "#00000070")
        {
            shadowColor.Color = "rgb(0 0 0 / 38%)";
            shadows.OffsetY = "4px";
            shadows.Blur = "12px";
        }

        // Killer and victim icons share the same old size of 48px, and each maps to 3.5vh.
        UpdateLegacyIconSize(AssisterIcon, "26.4px", "2.5vh");
        UpdateLegacyIconSize(KillerIcon, "48px", "3.5vh");
        UpdateLegacyIconSize(KillIcon, "24px", "2vh");
        UpdateLegacyIconSize(VictimIcon, "48px", "3.5vh");
    }

    /// <summary>
    /// Updates the 2.1-era defaults to the wider glass look. Each value changes only if it still
    /// equals what the 2.1 defaults produce.
    /// </summary>
    public void ApplySpacedGlassDefaults()
    {
        if (Container.Layout.Gap == "4px")
        {
            Container.Layout.Gap = "6px";
        }

        if (Container.Layout.Padding == "4px")
        {
            Container.Layout.Padding = "6px";
        }

        if (Container.Background.Color.Color == "var(--lb-overlay-surface-base)")
        {
            Container.Background.Color.Color = "var(--lb-overlay-surface-glass)";
        }

        // Raises an assister gap of "2px" to "4px", which matches the current assister default.
        if (Assisters.Container.Layout.Gap == "2px")
        {
            Assisters.Container.Layout.Gap = "4px";
        }
    }

    /// <summary>
    /// The base color is empty, and the real colors live in three keyed variants.
    /// SetAccentVariantColor relies on the keys "blue", "red" and "neutral", so renaming a key
    /// would stop migrated colors from landing.
    /// </summary>
    private static ContainerElementStyleV2 CreateAccent()
    {
        var container = StyleElementDefaultsV2.Container(
            sizing: new SizingStyleV2(
                width: "2px",
                minWidth: "",
                maxWidth: "",
                height: "100%",
                minHeight: "",
                maxHeight: ""
            ),
            color: new ColorStyleV2("")
        );

        container.Background.Colors =
        [
            new BackgroundColorVariantV2("blue", "Blue Side", new ColorStyleV2("var(--lb-overlay-team-blue)")),
            new BackgroundColorVariantV2("red", "Red Side", new ColorStyleV2("var(--lb-overlay-team-red)")),
            new BackgroundColorVariantV2("neutral", "Neutral", new ColorStyleV2("var(--lb-color-cornflower)"))
        ];

        return StyleElementDefaultsV2.ContainerElement(
            node: StyleElementDefaultsV2.Node(
                id: "killFeed.entry.accent",
                name: "Team Accent",
                role: "container",
                order: 0
            ),
            container: container
        );
    }

    /// <summary>
    /// Builds a square icon (width equals height) whose id is prefixed with "killFeed.entry.". With
    /// "cover" and an object position of "50% 20%", the crop keeps the upper part of the image.
    /// </summary>
    private static ImageStyleV2 CreateChampionIcon(string id, string name, string size, int order)
    {
        return StyleElementDefaultsV2.Image(
            node: StyleElementDefaultsV2.Node(
                id: $"killFeed.entry.{id}",
                name: name,
                role: "image",
                order: order
            ),
            sizing: new SizingStyleV2(
                width: size,
                minWidth: "",
                maxWidth: "",
                height: size,
                minHeight: "",
                maxHeight: ""
            ),
            objectFit: "cover",
            objectPosition: "50% 20%"
        );
    }

    /// <summary>
    /// Width and height are checked separately, so a legacy icon with only one side at the old size
    /// gets only that side updated.
    /// </summary>
    private static void UpdateLegacyIconSize(ImageStyleV2 icon, string legacySize, string size)
    {
        if (icon.Sizing.Width == legacySize)
        {
            icon.Sizing.Width = size;
        }

        if (icon.Sizing.Height == legacySize)
        {
            icon.Sizing.Height = size;
        }
    }
}
