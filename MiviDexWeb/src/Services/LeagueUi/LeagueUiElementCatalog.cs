/*
 * Holds the fixed list of remotely controllable elements, in render order, plus an index keyed
 * case-insensitively, so TryGet("Chat") finds the "chat" entry. Both members are built once when
 * the class is first used.
 */
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Services.LeagueUi;

/// <summary>
/// The elements under remote control, in render order.
/// </summary>
public static class LeagueUiElementCatalog
{
    /// <summary>Looks an element up by its websocket command / HTTP route id.</summary>
    public static bool TryGet(string key, out LeagueUiElement element) => _byKey.TryGetValue(key, out element!);

    /// <summary>Every controllable element, in render order.</summary>
    public static IReadOnlyList<LeagueUiElement> Elements { get; } =
    [
        new()
        {
            // Because this entry lists style identifiers, HasAutoRule is true even though
            // HideOnAutoInit is false. Entries such as minimap set neither, so they have no auto
            // rule.
            Key = "killCallouts", RenderProperty = "interfaceKillCallouts",
            StyleIdentifiers = ["KillFeedV2", "KillFeed"],
            RequiredFeature = Feature.AnnouncerRecapKill,
        },
        new()
        {
            Key = "announce", RenderProperty = "interfaceAnnounce",
            StyleIdentifiers = ["AnnouncerV2", "Announcer Styles"],
            RequiredFeature = Feature.Announcer,
        },
        new()
        {
            Key = "score", RenderProperty = "interfaceScore",
            StyleIdentifiers = ["GlobalScoreboardV2", "GlobalScoreboard"],
        },
        new()
        {
            Key = "scoreboard", RenderProperty = "interfaceScoreboard",
            StyleIdentifiers = ["PlayerScoreboardV2", "PlayerScoreboard"],
        },
        new()
        {
            Key = "neutralTimers", RenderProperty = "interfaceNeutralTimers",
            StyleIdentifiers = ["SpawnTimerV2", "SpawnTimer"],
        },
        new()
        {
            Key = "frames", RenderProperty = "interfaceFrames",
            StyleIdentifiers = ["ChampionTabsV2", "ChampionTabs"],
            HideOnAutoInit = true,
        },
        new() { Key = "timeline", RenderProperty = "interfaceTimeline", HideOnAutoInit = true },
        new() { Key = "chat", RenderProperty = "interfaceChat", HideOnAutoInit = true },
        new() { Key = "minimap", RenderProperty = "interfaceMinimap" },
        new() { Key = "target", RenderProperty = "interfaceTarget" },
        new() { Key = "quests", RenderProperty = "interfaceQuests" },
        new() { Key = "replay", RenderProperty = "interfaceReplay" },
    ];

    /// <summary>
    /// This must stay below Elements, because static initializers run in textual order and Elements
    /// would otherwise still be null here. ToDictionary throws on a duplicate key, including one
    /// differing only in case, so that would fail the class's initialization.
    /// </summary>
    private static readonly Dictionary<string, LeagueUiElement> _byKey =
        Elements.ToDictionary(element => element.Key, StringComparer.OrdinalIgnoreCase);
}
