using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Services.LeagueUi;

/// <summary>
/// One League game element (HUD, scoreboard, chat, minimap, ...) that can be shown,
/// hidden, or handed back to auto by either remote control. The catalog behind
/// <see cref="LeagueUiElementCatalog"/> is the single place these names are spelled.
/// </summary>
public sealed class LeagueUiElement
{
    /// <summary>Stable id: the HTTP route key and the websocket command id.</summary>
    public required string Key { get; init; }

    /// <summary>
    /// The castUi.interface* bool this element maps to.
    /// </summary>
    public required string RenderProperty { get; init; }

    /// <summary>Every style identifier that names this element across package versions.</summary>
    public IReadOnlyList<string> StyleIdentifiers { get; init; } = [];

    /// <summary>
    /// The feature this element depends on, if any.
    /// </summary>
    public Feature? RequiredFeature { get; init; }

    /// <summary>
    /// Whether the element is hidden when auto control initializes.
    /// </summary>
    public bool HideOnAutoInit { get; init; }

    /// <summary>
    /// True when an auto rule applies to this element.
    /// </summary>
    public bool HasAutoRule => HideOnAutoInit || StyleIdentifiers.Count > 0;
}
