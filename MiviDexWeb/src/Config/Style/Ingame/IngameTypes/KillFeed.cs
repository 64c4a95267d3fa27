/*
 * Defines the kill feed style, which has two parts: a container section that sets where the feed
 * sits, how many events show and how long each stays, and an entry section that sets row layout,
 * background options and the sizes of the killer, kill icon, victim and assister images.
 * UpdateFileVersion upgrades an older file's values one step at a time in ascending order, so a
 * file from before 1.1 goes through both steps and ends at version 1.4.
 */
namespace MiviDex.Web.Config.Style.Ingame.IngameTypes;

using System.Text.Json.Serialization;

using MiviDex.Common.Config;
using MiviDex.Common.JsonConverters;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "KillFeed", Category = "Global")]
[ConfigFileVersion("1.4")]
public class KillFeed : IStyleVariant
{
    public Version FileVersion { get; set; }

    public void UpdateFileVersion(Version? previous)
    {
        // Files older than 1.1 get fixed-width entries and centered items. FileVersion is set to
        // 1.3 here, but the next check also matches, because any version below 1.1 is also below
        // 1.4.
        if (previous < new Version(1, 1))
        {
            this.Entry.FixedWidth = true;
            this.Container.ItemAlign = ContentAlign.Center;
            this.FileVersion = new Version(1, 3);
        }

        // Any version below 1.4 gets its position reset to the values used by
        // KillFeedContainerStyle's parameterless constructor, which replaces the position stored
        // in the older file. For example, a 1.2 file skips the first step and only gets this one.
        if (previous < new Version(1, 4))
        {
            this.Container.Position = new GlobalPosition(ContentAlign.Center, "5vw", "33vh");
            this.FileVersion = new Version(1, 4);
        }
    }

    public KillFeedContainerStyle Container { get; set; } = new();

    /// <summary>
    /// The arguments are positional. After the base layout values come the plain background, then
    /// the side-color and custom-background switches (both off), then four custom background stops
    /// with second values 0, 80, 80, 0, then four per-side colors, then the killer, kill icon,
    /// victim and assister sizes, and finally FixedWidth set to true.
    /// </summary>
    public KillFeedEntryStyle Entry { get; set; } = new(
        "7px",
        "0px",
        new BorderStyle("0", "solid", "#F8F8F833"),
        "40px",
        "auto",
        "space-evenly",
        new ColorStyle("#161D2F", 77),
        false,
        false,
        new List<ColorStyle>
        {
            new("#161D2F", 0),
            new("#161D2F", 80),
            new("#161D2F", 80),
            new("#161D2F", 0),
        },
        new List<ColorStyle>()
        {
            new("#00E1FF", 100),
            new("#D21EFF", 100),
            new("#E5B555", 100),
            new("#A076ED", 100),
        },
        new KillFeedIconStyle("30px", "30px"),
        new KillFeedKillIconStyle("32px", "32px", "kill-icon.png", true),
        new KillFeedIconStyle("30px", "30px"),
        new KillFeedAssistersStyle("30px", "30px", "3px", ContentAlign.FlexStart),
        true);

    public class KillFeedContainerStyle
    {
        public KillFeedContainerStyle()
        {
            this.MaxEventDurationInMs = 6000;
            this.MaxEventsToShow = 3;
            this.Gap = "5px";
            this.Position = new GlobalPosition(ContentAlign.Center, "5vw", "33vh");
            this.ItemAlign = ContentAlign.Center;
        }

        public KillFeedContainerStyle(GlobalPosition globalPosition, ContentAlign ItemAlign, string Gap, int MaxEventDurationInMs, int MaxEventsToShow)
        {
            this.Position = globalPosition;
            this.ItemAlign = ItemAlign;
            this.Gap = Gap;
            this.MaxEventDurationInMs = MaxEventDurationInMs;
            this.MaxEventsToShow = MaxEventsToShow;
        }


        public ContentAlign ItemAlign { get; set; }

        public GlobalPosition Position { get; set; }

        public string Gap { get; set; }

        public int MaxEventDurationInMs { get; set; }

        public int MaxEventsToShow { get; set; }
    }

    public class KillFeedEntryStyle : LayoutStyle
    {
        /// <summary>
        /// The parameter names match the property names so that System.Text.Json can bind this
        /// constructor when reading JSON, since the type has no parameterless constructor. Renaming
        /// a parameter can stop that property from loading.
        /// </summary>
        public KillFeedEntryStyle(string Padding, string Margin, BorderStyle Border, string Height, string Width, string Align, ColorStyle background, bool useSideColorBackground, bool useCustomBackground, List<ColorStyle> customBackground, List<ColorStyle> backgroundBySide, KillFeedIconStyle Killer, KillFeedKillIconStyle Icon, KillFeedIconStyle Victim, KillFeedAssistersStyle Assisters, bool FixedWidth)
            : base(Padding, Margin, Border, Height, Width, Align)
        {
            this.FixedWidth = FixedWidth;
            this.Background = background;
            this.UseSideColorBackground = useSideColorBackground;
            this.UseCustomBackground = useCustomBackground;
            this.CustomBackground = customBackground;
            this.BackgroundBySide = backgroundBySide;
            this.Killer = Killer;
            this.Icon = Icon;
            this.Victim = Victim;
            this.Assisters = Assisters;
        }

        public bool FixedWidth { get; set; }

        public ColorStyle Background { get; set; }

        public bool UseSideColorBackground { get; set; }

        public bool UseCustomBackground { get; set; }

        public List<ColorStyle> CustomBackground { get; set; }

        public List<ColorStyle> BackgroundBySide { get; set; }

        public KillFeedIconStyle Killer { get; set; }

        public KillFeedKillIconStyle Icon { get; set; }

        public KillFeedIconStyle Victim { get; set; }

        public KillFeedAssistersStyle Assisters { get; set; }
    }

    public record KillFeedIconStyle(string Width, string Height);

    public record KillFeedAssistersStyle(string Width, string Height, string Gap, ContentAlign Align) : KillFeedIconStyle(Width, Height)
    {
        /// <summary>
        /// Gap and Align are redeclared with setters, so they can be changed after construction,
        /// unlike the init-only properties a positional record generates.
        /// </summary>
        public string Gap { get; set; } = Gap;

        /// <summary>
        /// Align is written to JSON as a number rather than as the enum name.
        /// </summary>
        [JsonConverter(typeof(JsonEnumToNumberConverter<ContentAlign>))]
        public ContentAlign Align { get; set; } = Align;
    }

    public record KillFeedKillIconStyle(string Width, string Height, string Source, bool RecolorToKillerTeamColor) : KillFeedIconStyle(Width, Height);
}
