/*
 * Defines the "MatchupTable" fullscreen style variant at "/matchup-table". Its styling is nested
 * as Content, which holds a header, a grid and a match-card style. It uses the same reset rule as
 * MatchupOverview: any stored version other than FileVersion replaces all three sections with
 * fresh defaults. The parameterless constructor provides those defaults.
 */
using System;
using System.Collections.Generic;

using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using MiviDex.Common.Config;
using NordeTecIPC.LeagueBroadcast.Commands;
using System.Drawing;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes;

[ConfigFileVersion("1.0")]
[StyleVariant(
    MinimumFeature = Feature.None,
    TypeIdentifier = "MatchupTable",
    Category = "Fullscreen Overlays",
    OutDir = "postgame",
    Uri = "/matchup-table")]
public class MatchupTable : IStyleVariant
{
    public MatchupTableContentStyle Content { get; set; }

    public ColorStyle Background { get; set; }

    public LayoutStyle Layout { get; set; }

    public void UpdateFileVersion(Version previous)
    {
        // A null or different previous version counts as a mismatch, so the user's Content,
        // Background and Layout are replaced.
        if (previous != FileVersion)
        {
            MatchupTable defaults = new();
            Content = defaults.Content;
            Background = defaults.Background;
            Layout = defaults.Layout;
            FileVersion = defaults.FileVersion;
        }
    }

    public Version FileVersion { get; set; } = new(1, 0);

    /// <summary>
    /// The parameter order (background, layout, content) differs from the property order, so
    /// positional callers must follow this signature. FileVersion keeps its 1.0 default here.
    /// </summary>
    public MatchupTable(
        ColorStyle background,
        LayoutStyle layout,
        MatchupTableContentStyle content)
    {
        Content = content;
        Background = background;
        Layout = layout;
    }

    public MatchupTable()
    {
        // Built from the solid "#1a3a5c", with a two-stop linear gradient then assigned through
        // the initializer; both values are stored on the same ColorStyle.
        Background = new ColorStyle("#1a3a5c")
        {
            Gradient = new ColorGradientData(
                60,
                GradientType.Linear,
                new List<ColorStop>
                {
                    new(Color.FromArgb(255, 129, 117, 255), 0),
                    new(Color.FromArgb(255, 96, 81, 255), 100),
                })
        };
        Layout = new LayoutStyle("3%", "0px", new BorderStyle("0px", "solid", "transparent", "0px"), "100vh", "100%", "");

        // The match-card style comes from its own parameterless constructor.
        Content = new MatchupTableContentStyle(
            new LayoutStyle("32px 32px 32px 32px", "0px 0px 0px 0%", new BorderStyle("0px", "solid", "transparent", "16px"), "100%", "100%", ""),
            new ColorStyle("#0000004d"),
            new MatchupHeaderStyle(
                "{{seasonName}}",
                new TextStyle("Arial", "900", "6vh", "left", "#FFFFFF"),
                "{{matchDateShort}} {{firstMatchTime24h30minBefore}} • {{matchCount}} Matches",
                new TextStyle("Arial", "regular", "2.5vh", "left", "rgba(255,255,255,0.8)"),
                new LayoutStyle("0px 0px 2vh 0px", "0px", new BorderStyle("0px", "solid", "transparent", "0px"), "auto", "100%", "")),
            new MatchupGridStyle(
                new LayoutStyle("0px", "0px", new BorderStyle("0px", "solid", "transparent", "0px"), "auto", "100%", ""),
                "4vh",
                3),
            new MatchCardStyle());
    }
}

public class MatchupTableContentStyle(
    LayoutStyle layout,
    ColorStyle background,
    MatchupHeaderStyle header,
    MatchupGridStyle grid,
    MatchCardStyle matchCard)
{
    public LayoutStyle Layout { get; set; } = layout;
    public ColorStyle Background { get; set; } = background;
    public MatchupHeaderStyle Header { get; set; } = header;
    public MatchupGridStyle Grid { get; set; } = grid;
    public MatchCardStyle MatchCard { get; set; } = matchCard;
}

public class MatchupHeaderStyle(
    string titleText,
    TextStyle title,
    string subtitleText,
    TextStyle subtitle,
    LayoutStyle layout)
{
    public string TitleText { get; set; } = titleText;
    public TextStyle Title { get; set; } = title;
    public string SubtitleText { get; set; } = subtitleText;
    public TextStyle Subtitle { get; set; } = subtitle;
    public LayoutStyle Layout { get; set; } = layout;
}

/// <summary>
/// Columns is a plain count, three by default, while Gap is a CSS length string such as "4vh".
/// </summary>
public class MatchupGridStyle(LayoutStyle layout, string gap, int columns)
{
    public LayoutStyle Layout { get; set; } = layout;
    public string Gap { get; set; } = gap;
    public int Columns { get; set; } = columns;
}
