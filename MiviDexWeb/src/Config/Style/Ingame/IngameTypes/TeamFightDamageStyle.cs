/*
 * Holds the configurable look of the teamfight damage graph: screen position, logo, background,
 * overall layout, item gap and one nested style tree per team. The parameterless constructor fills
 * every part with defaults. UpdateFileVersion upgrades a loaded older configuration in two checks,
 * against 2.1 and then 2.2, and both can run in sequence. Each team tree groups four element
 * styles, and their required properties force every part to be set whenever a tree is built.
 */
using System.Drawing;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using NordeTecIPC.LeagueBroadcast.Commands;
using NuGet.Versioning;

namespace MiviDex.Web.Config.Style.Ingame.IngameTypes
{
    /// <summary>
    /// A new instance reports FileVersion 2.1, and only UpdateFileVersion moves it to the 2.2 named
    /// here.
    /// </summary>
    [StyleVariant(OutDir = "ingame", MinimumFeature = Feature.None, TypeIdentifier = "TeamFightDamage", Category = "Graphs", Format = StyleVariantFormat.ScriptsAndStyles)]
    [ConfigFileVersion("2.2")]
    public class TeamFightDamageStyle : IStyleVariant
    {
        public GlobalPosition Position { get; set; }
        public LayoutStyle Logo { get; set; }
        public ColorStyle Background { get; set; }
        public LayoutStyle Layout { get; set; }
        public TeamfightDamageEntryStyle RedTeam { get; set; }
        public TeamfightDamageEntryStyle BlueTeam { get; set; }
        /// <summary>
        /// Spacing is kept as a CSS length string; the default is "16px".
        /// </summary>
        public string ItemGap { get; set; }

        /// <summary>
        /// Migrates a loaded style forward from the version it was saved with. For example,
        /// previous 2.0 runs both blocks and ends with FileVersion 2.2, previous 2.1 runs only the
        /// gradient block, and 2.2 or later leaves the object untouched.
        /// </summary>
        public void UpdateFileVersion(Version previous)
        {
            if (previous < new Version(2, 1))
            {
                // Files older than 2.1 keep only their Position; every other member is copied from
                // a fresh default instance. The second check still tests previous rather than
                // FileVersion, so such a file also gets the 2.2 step.
                TeamFightDamageStyle style = new();

                Logo = style.Logo;
                Background = style.Background;
                Layout = style.Layout;
                RedTeam = style.RedTeam;
                BlueTeam = style.BlueTeam;
                ItemGap = style.ItemGap;
                FileVersion = style.FileVersion;
            }

            if (previous < new Version(2, 2))
            {
                // These are the same two stops at 90 degrees that the constructor gives the health
                // bar foreground, so a file reset by the block above ends up with identical
                // colors.
                ColorGradientData gradient = new ColorGradientData
                {
                    Angle = 90,
                    Type = GradientType.Linear,
                    Stops =
                    [
                        new ColorStop { Color = Color.FromArgb(42, 123, 155), Position = 0 },
                        new ColorStop { Color = Color.FromArgb(87, 199, 133), Position = 100 }
                    ],
                };
                ColorStyle foreground = new ColorStyle(gradient);

                // Only the health bar foreground changes, and the rest of each saved team style is
                // kept. BlueTeam, RedTeam and their HealthBarStyle must be non-null here, or the
                // member access throws.
                BlueTeam.HealthBarStyle.Foreground = foreground;
                RedTeam.HealthBarStyle.Foreground = foreground;

                FileVersion = new Version(2, 2);
            }
        }

        /// <summary>
        /// The initializer runs for both constructors, so FileVersion stays 2.1 until
        /// UpdateFileVersion raises it.
        /// </summary>
        public Version FileVersion { get; set; } = new Version(2, 1);

        /// <summary>
        /// Background is assigned a string, which compiles only through an implicit conversion to
        /// ColorStyle.
        /// </summary>
        public TeamFightDamageStyle()
        {
            Position = new GlobalPosition(ContentAlign.BottomCenter, "0px", "0px");
            Logo = new LayoutStyle("", "16px 16px 0px 16px", new BorderStyle("", "", "", ""), "48px", "48px", "");
            Layout = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "100%", "1050px", "");
            ItemGap = "16px";

            Background = "#00000000";

            // This default entry has a 4rem ultimate area, a 1rem health bar with the two-stop
            // gradient, a full-size champion image and a 1rem damage row whose text weight is 700.
            TeamfightDamageEntryStyle redTeam = new TeamfightDamageEntryStyle()
            {
                UltiStyle = new UltiAbilityStyle
                {
                    Layout = new LayoutStyle("8px", "", new BorderStyle("", "", "", ""), "4rem", "", ""),
                    TextStyle = new TextStyle("Arial", "700", "1.6rem", "", "#FFFFFF", null, false, TextOrientation.Mixed, WritingMode.Horizontal)
                },
                HealthBarStyle = new HealthBarStyle
                {
                    Layout = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "1rem", "100%", ""),
                    TextStyle = new TextStyle("Arial", "700", "1rem", "", "#FFFFFF", "", false, TextOrientation.Mixed, WritingMode.Horizontal),
                    Background = "#052e16",
                    Foreground = new ColorStyle(new ColorGradientData
                    {
                        Angle = 90,
                        Type = GradientType.Linear,
                        Stops =
                        [
                            new ColorStop { Color = Color.FromArgb(42, 123, 155), Position = 0 },
                            new ColorStop { Color = Color.FromArgb(87, 199, 133), Position = 100 }
                        ]
                    })
                },
                ChampionImageStyle = new ChampionIamgeStyle
                {
                    Layout = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "100%", "100%", ""),
                    TextStyle = new TextStyle("Arial", "700", "", "", "#FFFFFF", null, false, TextOrientation.Mixed, WritingMode.Horizontal),
                    Background = "#000000"
                },
                DamageDealtStyle = new DamageDealtStyle
                {
                    Layout = new LayoutStyle("0.25rem", "", new BorderStyle("", "", "", ""), "1rem", "100%", ""),
                    TextStyle = new TextStyle("Arial", "700", "1rem", "", "#FFFFFF", null, false, TextOrientation.Mixed, WritingMode.Horizontal),
                    Background = "#444444"
                }
            };

            // The entry held in redTeam is assigned to BlueTeam.
            BlueTeam = redTeam;

            // This entry matches the first except for a damage text weight of 500 and null,
            // instead of an empty string, in the health bar text's sixth argument.
            TeamfightDamageEntryStyle blueTeam = new TeamfightDamageEntryStyle()
            {
                UltiStyle = new UltiAbilityStyle
                {
                    Layout = new LayoutStyle("8px", "", new BorderStyle("", "", "", ""), "4rem", "", ""),
                    TextStyle = new TextStyle("Arial", "700", "1.6rem", "", "#FFFFFF", null, false, TextOrientation.Mixed, WritingMode.Horizontal)
                },
                HealthBarStyle = new HealthBarStyle
                {
                    Layout = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "1rem", "100%", ""),
                    TextStyle = new TextStyle("Arial", "700", "1rem", "", "#FFFFFF", null, false, TextOrientation.Mixed, WritingMode.Horizontal),
                    Background = "#052e16",
                    Foreground = new ColorStyle(new ColorGradientData
                    {
                        Angle = 90,
                        Type = GradientType.Linear,
                        Stops =
                        [
                            new ColorStop { Color = Color.FromArgb(42, 123, 155), Position = 0 },
                            new ColorStop { Color = Color.FromArgb(87, 199, 133), Position = 100 }
                        ]
                    })
                },
                ChampionImageStyle = new ChampionIamgeStyle
                {
                    Layout = new LayoutStyle("", "", new BorderStyle("", "", "", ""), "100%", "100%", ""),
                    TextStyle = new TextStyle("Arial", "700", "", "", "#FFFFFF", null, false, TextOrientation.Mixed, WritingMode.Horizontal),
                    Background = "#000000"
                },
                DamageDealtStyle = new DamageDealtStyle
                {
                    Layout = new LayoutStyle("0.25rem", "", new BorderStyle("", "", "", ""), "1rem", "100%", ""),
                    TextStyle = new TextStyle("Arial", "500", "1rem", "", "#FFFFFF", null, false, TextOrientation.Mixed, WritingMode.Horizontal),
                    Background = "#444444"
                }
            };

            // The entry held in blueTeam becomes RedTeam, so RedTeam carries the 500 weight and
            // BlueTeam the 700.
            RedTeam = blueTeam;
        }

        /// <summary>
        /// Takes every part from the caller as given, without checks; FileVersion is not a
        /// parameter and keeps its 2.1 initializer.
        /// </summary>
        public TeamFightDamageStyle(GlobalPosition position, LayoutStyle logo, ColorStyle background, LayoutStyle layout, TeamfightDamageEntryStyle redTeam, TeamfightDamageEntryStyle blueTeam, string itemGap) => (Position, Logo, Background, Layout, RedTeam, BlueTeam, ItemGap) = (position, logo, background, layout, redTeam, blueTeam, itemGap);
    }

    /// <summary>
    /// The required modifiers make the compiler reject any object initializer that leaves out one
    /// of the four element styles.
    /// </summary>
    public class TeamfightDamageEntryStyle
    {
        public required UltiAbilityStyle UltiStyle { get; set; }
        public required HealthBarStyle HealthBarStyle { get; set; }
        public required ChampionIamgeStyle ChampionImageStyle { get; set; }
        public required DamageDealtStyle DamageDealtStyle { get; set; }
    }

    public class UltiAbilityStyle
    {
        public required LayoutStyle Layout { get; set; }

        public required TextStyle TextStyle { get; set; }
    }

    /// <summary>
    /// Of the four element styles, only this one has a Foreground, and that is the color the 2.2
    /// migration replaces.
    /// </summary>
    public class HealthBarStyle
    {
        public required LayoutStyle Layout { get; set; }

        public required TextStyle TextStyle { get; set; }

        public required ColorStyle Background { get; set; }

        public required ColorStyle Foreground { get; set; }
    }

    public class ChampionIamgeStyle
    {
        public required LayoutStyle Layout { get; set; }

        public required TextStyle TextStyle { get; set; }

        public required ColorStyle Background { get; set; }
    }

    public class DamageDealtStyle
    {
        public required LayoutStyle Layout { get; set; }

        public required TextStyle TextStyle { get; set; }

        public required ColorStyle Background { get; set; }
    }
}
