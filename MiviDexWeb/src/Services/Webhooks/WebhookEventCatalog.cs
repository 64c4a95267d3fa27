namespace MiviDex.Web.Services.Webhooks;

/// <summary>
/// Stream-event name catalog.
/// </summary>
public static class WebhookEventCatalog
{
    public const string ChampSelectStarted = "champselect.started";
    public const string ChampSelectAction = "champselect.action";
    public const string ChampSelectEnded = "champselect.ended";
    public const string GameStarted = "game.started";
    public const string GamePaused = "game.paused";
    public const string GameResumed = "game.resumed";
    public const string GameEnded = "game.ended";
    public const string GameFinished = "game.finished";
    public const string GameKill = "game.kill";
    public const string GameObjective = "game.objective";
    public const string GameFirstTower = "game.first_tower";
    /// <summary>
    /// Kept out of All, so it is neither a valid subscription value nor part of any category.
    /// </summary>
    public const string TestEvent = "webhook.test";

    /// <summary>
    /// Every category token starts with this prefix (WebhookEventCategory.Token).
    /// </summary>
    public const string CategoryPrefix = "category:";

    public static readonly string[] All =
    {
        ChampSelectStarted,
        ChampSelectAction,
        ChampSelectEnded,
        GameStarted,
        GamePaused,
        GameResumed,
        GameEnded,
        GameFinished,
        GameKill,
        GameObjective,
        GameFirstTower,
    };

    /// <summary>
    /// Built-in category tokens, each covering a set of events.
    /// </summary>
    public static readonly WebhookEventCategory[] Categories =
    {
        new(
            Id: "champselect",
            Events: new[] { ChampSelectStarted, ChampSelectAction, ChampSelectEnded }),
        new(
            Id: "game-lifecycle",
            Events: new[] { GameStarted, GamePaused, GameResumed, GameEnded, GameFinished }),
        new(
            Id: "game-action",
            Events: new[] { GameKill, GameObjective, GameFirstTower }),
    };

    /// <summary>
    /// ToDictionary throws if an event is listed in two categories, so each event must belong to
    /// exactly one category.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<string, string> CategoryTokenByEvent =
        Categories.SelectMany(c => c.Events.Select(eventName => (EventName: eventName, CategoryToken: c.Token))).ToDictionary(pair => pair.EventName, pair => pair.CategoryToken);

    /// <summary>
    /// Returns true if the given subscription list includes the event either directly or
    /// via a category token that covers it.
    /// </summary>
    public static bool IsSubscribed(System.Collections.Generic.List<string> subscription, string eventName)
    {
        // An empty list means the endpoint gets every event, the test event included.
        if (subscription.Count == 0)
        {
            return true;
        }

        if (subscription.Contains(eventName))
        {
            return true;
        }

        // Category tokens match here, for example "category:game-action" covers "game.kill"; an event in
        // no category can only match by exact name.
        return CategoryTokenByEvent.TryGetValue(eventName, out string? token)
               && subscription.Contains(token);
    }

    /// <summary>
    /// Accepts exact event names from All or category tokens; the test event and prefixed forms are
    /// rejected.
    /// </summary>
    public static bool IsValidSubscriptionValue(string value)
    {
        return Array.Exists(All, eventName => eventName == value)
               || Array.Exists(Categories, category => category.Token == value);
    }
}
