/*
 * Defines the older fearless ban style variant, identified as "FearlessBan", which lays out bans
 * by game in two team rows over a shared background and gap. The parameterless constructor builds
 * both rows with identical text, divider and champion image defaults, differing only in alignment.
 * The row, divider and image helper types mark every property required, so each must be set in an
 * object initializer. With System.Text.Json, a document missing any of them fails to deserialize.
 * UpdateFileVersion is empty.
 */
using System.Text.Json.Serialization;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;

namespace MiviDex.Web.Config.Style.Pregame;

/// <summary>
/// FearlessBanV2 lists this same "FearlessBan" identifier in its StyleEditorV2 attribute.
/// </summary>
[StyleVariant(OutDir = "pregame", TypeIdentifier = "FearlessBan", Category = "Graphs", Format = StyleVariantFormat.React)]
[ConfigFileVersion("1.4")]
public class FearLessByGame : IStyleVariant
{
    public LayoutStyle Layout { get; set; }
    public ColorStyle Background { get; set; }
    public string Gap { get; set; }
    public FearLessSingleRow LeftTeamRow { get; set; }
    public FearLessSingleRow RightTeamRow { get; set; }

    public Version FileVersion { get; set; } = new(1, 0);
    public void UpdateFileVersion(Version previous)
    {
    }

    public FearLessByGame()
    {
        // The first string uses CSS four-value order (top, right, bottom, left): 4rem on top, 5rem
        // on each side and 0 at the bottom.
        Layout = new LayoutStyle("4rem 5rem 0 5rem", "0", new BorderStyle(), "100%", "100%", "center");
        Gap = "1rem";
        // This assigns a hex string to a ColorStyle property, which relies on a conversion from
        // string defined on ColorStyle.
        Background = "#000000";
        LeftTeamRow = new FearLessSingleRow()
        {
            Layout = new LayoutStyle("0", "0", new BorderStyle(), "", "", "flex-start"),
            GapX = "0.25rem",
            GapY = "0.25rem",
            TextStyle = new TextStyle("Arial", "700", "1.25rem", "", "#FFFFFF", null, false),
            Divider = new Divider()
            {
                Layout = new LayoutStyle("0", "0rem 0 0rem 0", new BorderStyle(), "2px", "100%", ""),
                Background = "#000000",
            },
            ChampionImage = new FearlessChampionImage()
            {
                Layout = new LayoutStyle("0", "0", new BorderStyle(), "4rem", "4rem", "")
            }
        };
        // Matches LeftTeamRow except for the last LayoutStyle argument, which is flex-end here
        // versus flex-start on the left.
        RightTeamRow = new FearLessSingleRow()
        {
            Layout = new LayoutStyle("0", "0", new BorderStyle(), "", "", "flex-end"),
            GapX = "0.25rem",
            GapY = "0.25rem",
            TextStyle = new TextStyle("Arial", "700", "1.25rem", "", "#FFFFFF", null, false),
            Divider = new Divider()
            {
                Layout = new LayoutStyle("0", "0rem 0 0rem 0", new BorderStyle(), "2px", "100%", ""),
                Background = "#000000",
            },
            ChampionImage = new FearlessChampionImage()
            {
                Layout = new LayoutStyle("0", "0", new BorderStyle(), "4rem", "4rem", "")
            }
        };
    }

    /// <summary>
    /// Assigns every argument as given, with no null checks.
    /// </summary>
    public FearLessByGame(
        LayoutStyle layout,
        ColorStyle background,
        string gap,
        FearLessSingleRow leftTeamRow,
        FearLessSingleRow rightTeamRow)
    {
        Layout = layout;
        Background = background;
        Gap = gap;
        LeftTeamRow = leftTeamRow;
        RightTeamRow = rightTeamRow;
    }
}

public class FearLessSingleRow
{
    public required LayoutStyle Layout { get; set; }
    public required string GapX { get; set; }
    public required string GapY { get; set; }
    public required TextStyle TextStyle { get; set; }
    public required Divider Divider { get; set; }
    public required FearlessChampionImage ChampionImage { get; set; }
}

public class Divider
{
    public required LayoutStyle Layout { get; set; }
    public required ColorStyle Background { get; set; }
}

public class FearlessChampionImage
{
    public required LayoutStyle Layout { get; set; }
}
