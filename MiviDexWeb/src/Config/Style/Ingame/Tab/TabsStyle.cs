/*
 * Defines the champion tab style variant as a left and a right ChampionTabsStyle, each bundling
 * name, stack, ultimate, timer, level, resource bar, container and level-up settings for one side.
 * Both default trees are built inline and match except for the respawn timer color, which is tied
 * to Team.ORDER on the left and Team.CHAOS on the right. UpdateFileVersion brings an older file up
 * to date by running every upgrade step whose threshold lies above the stored version, in
 * ascending order, so a 1.0 file passes through all four steps. The FileVersion default and the
 * ConfigFileVersion attribute both read 1.5, the highest upgrade threshold.
 */
using System;
using System.Collections.Generic;
using MiviDex.Common.Config;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Attributes;
using MiviDex.Common.Style.Shared;
using NordeTecIPC.LeagueBroadcast.Snapshot;

namespace MiviDex.Web.Config.Style.Ingame.Tab;

[StyleVariant(OutDir = "ingame", TypeIdentifier = "ChampionTabs", Category = "Global", Format = StyleVariantFormat.WEB)]
[ConfigFileVersion("1.5")]
public class TabsStyle : IStyleVariant
{
    /// <summary>
    /// Defaults to 1.5, equal to the last threshold in UpdateFileVersion, so a freshly built style
    /// would trigger no upgrade step.
    /// </summary>
    public Version FileVersion { get; set; } = new Version("1.5");

    /// <summary>
    /// Settings for the left side, whose default respawn timer uses the Team.ORDER color.
    /// </summary>
    public ChampionTabsStyle ChampionTabLeft { get; set; }
    /// <summary>
    /// Settings for the right side, whose default respawn timer uses the Team.CHAOS color.
    /// </summary>
    public ChampionTabsStyle ChampionTabRight { get; set; }
    
    /// <summary>
    /// Stores both sides as given with no null check, even though UpdateFileVersion later
    /// dereferences both of them.
    /// </summary>
    public TabsStyle(ChampionTabsStyle championTabLeft, ChampionTabsStyle championTabRight)
    {
        ChampionTabLeft = championTabLeft;
        ChampionTabRight = championTabRight;
    }

    /// <summary>
    /// Builds both sides from scratch so each owns separate object instances, and editing one
    /// side's nested styles never changes the other.
    /// </summary>
    public TabsStyle()
    {
        // The name template holds the {{playerName}} placeholder, and the ultimate icon is laid
        // out at 30% by 30%. The status map has thirteen entries: Health, BloodWell, Courage,
        // Ferocity, Fury, Grit and Rage share one bar pair; Shield shares one with
        // HealthShieldCombined; Mana shares one with FallbackResource; and None is transparent on
        // both strings. The two bar styles passed after the map are separate from it.
        ChampionTabLeft = new ChampionTabsStyle(
            new ChampionTabNameStyle(
                new TextStyle("Arial", "400", "0.75rem", "center", (ColorStyle)"#FFFFFF", (TextOutline)"#000000", false, TextOrientation.Mixed, WritingMode.HorizontalTb),
                "{{playerName}}"
            ),
            new ChampionStackStyle(
                new TextStyle("Arial", "400", "0.75rem", "center", (ColorStyle)"#FFFFFF", null, false, TextOrientation.Mixed, WritingMode.HorizontalTb),
                "#000000"
            ),
            new ChampionUltimateStyle(
                new LayoutStyle("0px", "0px", new BorderStyle("", "", (ColorStyle)"", ""), "30%", "30%", "center")
            ),
            new TextStyle("Arial", "700", "2rem", "center", new ColorStyle(Team.ORDER), null, false, TextOrientation.Mixed, WritingMode.HorizontalTb),
            new TextStyle("Arial", "400", "1rem", "center", (ColorStyle)"#FFFFFF", null, false, TextOrientation.Mixed, WritingMode.HorizontalTb),
            new ChampionStatusStyle(new Dictionary<ResourceType, ProgressBarStyle>
                {
                    { ResourceType.Mana, new ProgressBarStyle("#0c1f56", "#1d4ed8")},
                    { ResourceType.Energy, new ProgressBarStyle("#7e8116", "#d6db29")},
                    { ResourceType.None, new ProgressBarStyle("transparent", "transparent")},
                    { ResourceType.Shield, new ProgressBarStyle("#606060", "#A9A9A9")},
                    { ResourceType.Health, new ProgressBarStyle("#400000", "#bf0000")},
                    { ResourceType.BloodWell, new ProgressBarStyle("#400000", "#bf0000")},
                    { ResourceType.Courage, new ProgressBarStyle("#400000", "#bf0000")},
                    { ResourceType.Ferocity, new ProgressBarStyle("#400000", "#bf0000")},
                    { ResourceType.Fury, new ProgressBarStyle("#400000", "#bf0000")},
                    { ResourceType.Grit, new ProgressBarStyle("#400000", "#bf0000")},
                    { ResourceType.Rage, new ProgressBarStyle("#400000", "#bf0000")},
                    { ResourceType.HealthShieldCombined, new ProgressBarStyle("#606060", "#A9A9A9")},
                    { ResourceType.FallbackResource, new ProgressBarStyle("#0c1f56", "#1d4ed8")},
                },
                new ProgressBarStyle
                (
                    "#064E3B",
                    "#15803D" 
                ),
                new ProgressBarStyle
                (
                    "#2E1065",
                    "#6B21A8" 
                )
            ),
            new ChampionTabContainerStyle(
                "#000000",
                "2.5rem",
                "0px",
                "8rem",
                new LayoutStyle("0px", "0px", new BorderStyle("", "", (ColorStyle)"", ""), "5rem", "5rem", "center"),
                new ColorStyle("#0000ff"),
                new ColorStyle("#c0c0c0")
            ),
            new TabLevelUpStyle()
        );
        // Repeats the left-side tree value for value apart from Team.CHAOS on the respawn timer,
        // so a change to one side's defaults has to be copied here by hand to keep the sides
        // alike.
        ChampionTabRight = new ChampionTabsStyle(
            new ChampionTabNameStyle(
                new TextStyle("Arial", "400", "0.75rem", "center", (ColorStyle)"#FFFFFF", (TextOutline)"#000000", false, TextOrientation.Mixed, WritingMode.HorizontalTb),
                "{{playerName}}"
            ),
            new ChampionStackStyle(
                new TextStyle("Arial", "400", "0.75rem", "center", (ColorStyle)"#FFFFFF", null, false, TextOrientation.Mixed, WritingMode.HorizontalTb),
                "#000000"
            ),
            new ChampionUltimateStyle(
                new LayoutStyle("0px", "0px", new BorderStyle("", "", (ColorStyle)"", ""), "30%", "30%", "center")
            ),
            new TextStyle("Arial", "700", "2rem", "center", new ColorStyle(Team.CHAOS), null, false, TextOrientation.Mixed, WritingMode.HorizontalTb),
            new TextStyle("Arial", "400", "1rem", "center", (ColorStyle)"#FFFFFF", null, false, TextOrientation.Mixed, WritingMode.HorizontalTb),
            new ChampionStatusStyle(new Dictionary<ResourceType, ProgressBarStyle>
                {
                    { ResourceType.Mana, new ProgressBarStyle("#0c1f56", "#1d4ed8")},
                    { ResourceType.Energy, new ProgressBarStyle("#7e8116", "#d6db29")},
                    { ResourceType.None, new ProgressBarStyle("transparent", "transparent")},
                    { ResourceType.Shield, new ProgressBarStyle("#606060", "#A9A9A9")},
                    { ResourceType.Health, new ProgressBarStyle("#400000", "#bf0000")},
                    { ResourceType.BloodWell, new ProgressBarStyle("#400000", "#bf0000")},
                    { ResourceType.Courage, new ProgressBarStyle("#400000", "#bf0000")},
                    { ResourceType.Ferocity, new ProgressBarStyle("#400000", "#bf0000")},
                    { ResourceType.Fury, new ProgressBarStyle("#400000", "#bf0000")},
                    { ResourceType.Grit, new ProgressBarStyle("#400000", "#bf0000")},
                    { ResourceType.Rage, new ProgressBarStyle("#400000", "#bf0000")},
                    { ResourceType.HealthShieldCombined, new ProgressBarStyle("#606060", "#A9A9A9")},
                    { ResourceType.FallbackResource, new ProgressBarStyle("#0c1f56", "#1d4ed8")},
                },
                new ProgressBarStyle
                (
                    "#064E3B",
                    "#15803D" 
                ),
                new ProgressBarStyle
                (
                    "#2E1065",
                    "#6B21A8" 
                )
            ),
            new ChampionTabContainerStyle(
                "#000000",
                "2.5rem",
                "0px",
                "8rem",
                new LayoutStyle("0px", "0px", new BorderStyle("", "", (ColorStyle)"", ""), "5rem", "5rem", "center"),
                new ColorStyle("#0000ff"),
                new ColorStyle("#c0c0c0")
            ),
            new TabLevelUpStyle()
        );
    }
    
    /// <summary>
    /// Each check is a separate if rather than else-if, so the steps add up: for a previous version
    /// of 1.2 the first step is skipped because 1.2 is above 1.0, then the 1.3, 1.4 and 1.5 steps
    /// all run, and for 1.5 none run. A null previous compares below every Version, so all four
    /// steps run. The steps overwrite or dereference members of both sides, so both must be
    /// non-null beforehand.
    /// </summary>
    public void UpdateFileVersion(Version previous)
    {
        // Uses <= where the later steps use <, so a file stamped exactly 1.0 is also given a fresh
        // container.
        if (previous <= new Version(1, 0))
        {
            // Replaces the whole container with the constructor's default values, discarding any
            // container the loaded object already had.
            ChampionTabLeft.FullChampionTabContainer = new ChampionTabContainerStyle(
                "#000000",
                "2.5rem",
                "0px",
                "8rem",
                new LayoutStyle("0px", "0px", new BorderStyle("", "", (ColorStyle)"", ""), "5rem", "5rem", "center"),
                new ColorStyle("#0000ff"),
                new ColorStyle("#c0c0c0")
            );
            // Same container values as the left side, built as a separate instance.
            ChampionTabRight.FullChampionTabContainer = new ChampionTabContainerStyle(
                "#000000",
                "2.5rem",
                "0px",
                "8rem",
                new LayoutStyle("0px", "0px", new BorderStyle("", "", (ColorStyle)"", ""), "5rem", "5rem", "center"),
                new ColorStyle("#0000ff"),
                new ColorStyle("#c0c0c0")
            );
        }

        // Resets both the level and the respawn timer styles. The timer colors follow the per-side
        // team values from the TabsStyle constructor, not the Team.NEUTRAL default of
        // ChampionTabsStyle.
        if (previous < new Version(1, 3))
        {
            ChampionTabLeft.ChampionLevel = new TextStyle("Arial", "400", "1rem", "center", (ColorStyle)"#FFFFFF", null, false, TextOrientation.Mixed, WritingMode.HorizontalTb);
            ChampionTabRight.ChampionLevel = new TextStyle("Arial", "400", "1rem", "center", (ColorStyle)"#FFFFFF", null, false, TextOrientation.Mixed, WritingMode.HorizontalTb);
            ChampionTabLeft.ChampionRespawnTimer = new TextStyle("Arial", "700", "2rem", "center", new ColorStyle(Team.ORDER), null, false, TextOrientation.Mixed, WritingMode.HorizontalTb);
            ChampionTabRight.ChampionRespawnTimer = new TextStyle("Arial", "700", "2rem", "center", new ColorStyle(Team.CHAOS), null, false, TextOrientation.Mixed, WritingMode.HorizontalTb);
        }

        if (previous < new Version(1, 4))
        {
            // Only the template string changes, so the name's existing text style is kept; this
            // needs ChampionTabName to be non-null.
            ChampionTabLeft.ChampionTabName.NameTemplate = "{{playerName}}";
            ChampionTabRight.ChampionTabName.NameTemplate = "{{playerName}}";
        }

        if (previous < new Version(1, 5))
        {
            // Each side gets its own TabLevelUpStyle from that type's parameterless constructor.
            ChampionTabLeft.LevelUpStyle = new TabLevelUpStyle();
            ChampionTabRight.LevelUpStyle = new TabLevelUpStyle();
        }
    }
}

/// <summary>
/// One side's complete tab appearance, grouping the styles TabsStyle builds and upgrades for each
/// side.
/// </summary>
public class ChampionTabsStyle
{
    public ChampionTabNameStyle ChampionTabName { get; set; }
    
    public ChampionStackStyle ChampionStack {get; set;}
    
    public ChampionUltimateStyle ChampionUlti { get; set; }
    
    public TextStyle ChampionRespawnTimer { get; set; }
    
    public TextStyle ChampionLevel { get; set; }
    
    public ChampionStatusStyle ChampionStatus { get; set; }
    
    /// <summary>
    /// Outer container settings; the 1.0 upgrade step rebuilds this value entirely.
    /// </summary>
    public ChampionTabContainerStyle FullChampionTabContainer { get; set; }
    
    // Added v1.5
    public TabLevelUpStyle LevelUpStyle { get; set; }
    
    /// <summary>
    /// Copies every argument in as given with no null check, so any member may end up null.
    /// </summary>
    public ChampionTabsStyle(ChampionTabNameStyle championTabName, ChampionStackStyle championStack, ChampionUltimateStyle championUlti,
        TextStyle championRespawnTimer, TextStyle championLevel, ChampionStatusStyle championStatus, ChampionTabContainerStyle fullChampionTabContainer, TabLevelUpStyle levelUpStyle)
    {
        ChampionTabName = championTabName;
        ChampionStack = championStack;
        ChampionUlti = championUlti;
        ChampionRespawnTimer = championRespawnTimer;
        ChampionLevel = championLevel;
        ChampionStatus = championStatus;
        FullChampionTabContainer = fullChampionTabContainer;
        LevelUpStyle = levelUpStyle;
    }

    /// <summary>
    /// Fills every member with defaults matching the TabsStyle sides, apart from the respawn timer
    /// color.
    /// </summary>
    public ChampionTabsStyle()
    {
        ChampionTabName = new ChampionTabNameStyle(
            new TextStyle("Arial", "400", "0.75rem", "center", (ColorStyle)"#FFFFFF", (TextOutline)"#000000", false, TextOrientation.Mixed, WritingMode.HorizontalTb),
            "{{playerName}}"
        );
        ChampionStack = new ChampionStackStyle(
            new TextStyle("Arial", "400", "0.75rem", "center", (ColorStyle)"#FFFFFF", null, false, TextOrientation.Mixed, WritingMode.HorizontalTb),
            "#000000");
        ChampionUlti = new ChampionUltimateStyle(
            new LayoutStyle("0px", "0px", new BorderStyle("", "", (ColorStyle)"", ""), "30%", "30%", "center"));
        // Team.NEUTRAL here, whereas TabsStyle sets Team.ORDER or Team.CHAOS depending on the
        // side.
        ChampionRespawnTimer = new TextStyle("Arial", "700", "2rem", "center", new ColorStyle(Team.NEUTRAL), null, false, TextOrientation.Mixed, WritingMode.HorizontalTb);
        ChampionLevel = new TextStyle("Arial", "400", "1rem", "center", (ColorStyle)"#FFFFFF", null, false, TextOrientation.Mixed, WritingMode.HorizontalTb);
        // Same thirteen-entry resource map and two extra bar styles as both sides in TabsStyle,
        // built as a separate instance.
        ChampionStatus = new ChampionStatusStyle(new Dictionary<ResourceType, ProgressBarStyle>
            {
                { ResourceType.Mana, new ProgressBarStyle("#0c1f56", "#1d4ed8")},
                { ResourceType.Energy, new ProgressBarStyle("#7e8116", "#d6db29")},
                { ResourceType.None, new ProgressBarStyle("transparent", "transparent")},
                { ResourceType.Shield, new ProgressBarStyle("#606060", "#A9A9A9")},
                { ResourceType.Health, new ProgressBarStyle("#400000", "#bf0000")},
                { ResourceType.BloodWell, new ProgressBarStyle("#400000", "#bf0000")},
                { ResourceType.Courage, new ProgressBarStyle("#400000", "#bf0000")},
                { ResourceType.Ferocity, new ProgressBarStyle("#400000", "#bf0000")},
                { ResourceType.Fury, new ProgressBarStyle("#400000", "#bf0000")},
                { ResourceType.Grit, new ProgressBarStyle("#400000", "#bf0000")},
                { ResourceType.Rage, new ProgressBarStyle("#400000", "#bf0000")},
                { ResourceType.HealthShieldCombined, new ProgressBarStyle("#606060", "#A9A9A9")},
                { ResourceType.FallbackResource, new ProgressBarStyle("#0c1f56", "#1d4ed8")},
            },
            new ProgressBarStyle
            (
                "#064E3B",
                "#15803D" 
            ),
            new ProgressBarStyle
            (
                "#2E1065",
                "#6B21A8" 
            )
        );
        // Same container values that the 1.0 upgrade step writes into each side.
        FullChampionTabContainer = new ChampionTabContainerStyle(
            "#000000",
            "2.5rem",
            "0px",
            "8rem",
            new LayoutStyle("0px", "0px", new BorderStyle("", "", (ColorStyle)"", ""), "5rem", "5rem", "center"),
            new ColorStyle("#0000ff"),
            new ColorStyle("#c0c0c0")
        );
        // Default level-up style, the same value the 1.5 upgrade step assigns.
        LevelUpStyle = new TabLevelUpStyle();
    }
}
