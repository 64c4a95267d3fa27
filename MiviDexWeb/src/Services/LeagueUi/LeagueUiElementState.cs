using MiviDex.Web.Config;

namespace MiviDex.Web.Services.LeagueUi;

/// <summary>Resolved render state for one league UI element.</summary>
public sealed record LeagueUiElementState(
    string Key,
    LeagueUiElementMode Mode,
    bool Hidden,
    bool AutoWouldHide,
    string AutoReason,
    bool FeatureLocked);
