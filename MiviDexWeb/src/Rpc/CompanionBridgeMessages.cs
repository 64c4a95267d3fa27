using System;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

/// <summary>Everything the phone needs for LAN push in one read.</summary>
public sealed class CompanionStatusDto
{
    /// <summary>
    /// SlowStateHash lets the phone tell when slow state changed and a GetSlowState read is needed.
    /// </summary>
    public bool Running { get; init; }
    public AccessCodeDto? AccessCode { get; init; }
    public string SlowStateHash { get; init; } = "";
    public DateTime? StartedAtUtc { get; init; }
}

/// <summary>
/// Slow desktop state the phone reads on page load and reconnect, and a light poll catches
/// missed pushes against. Small and stable; the high-frequency run state rides the pushes,
/// not this.
/// </summary>
public sealed class CompanionSlowStateDto
{
    /// <summary>The in-app server clock, ms since Unix epoch UTC.</summary>
    public long NowUtcTicks { get; init; }
    /// <summary>→ StatStyle. The phone overrides every whole second (game time changes faster).</summary>
    public double StatRefreshRate { get; set; }

    // ---- Series state (physical & imported series's) ----
    /// <summary>Draft (not yet selected) or Record (selected & running). Drives the pre-game
    /// region and whether in-game draws from an imported draft or a physical game's picks/bans.</summary>
    public string Phase { get; init; } = "";
    /// <summary>
    /// Series fields as the phone reads them; these are init-only, so the server builds a new
    /// instance for each read.
    /// </summary>
    public uint SeriesId { get; init; }
    public int BestOf { get; init; }
    public uint WinsNeeded { get; init; }
    /// <summary>
    /// Blue and Red count games won by each side; Complete counts games finished.
    /// </summary>
    public int Blue { get; init; }
    public int Red { get; init; }
    public int Complete { get; init; }
    public uint TeamOneCount { get; init; }
    public uint TeamTwoCount { get; init; }
    /// <summary>
    /// When HideAfterN is set, HideAfter gives the game count used as the limit.
    /// </summary>
    public bool HideAfterN { get; init; }
    public uint HideAfter { get; init; }
    public bool SwappedSides { get; init; }
    /// <summary>{ Blue: | Red: | None }.</summary> 
    public string ExpectedSide { get; init; } = "None";
    /// <summary>
    /// Authoring / availability state: the LB style-set authoring state, the active (phase, name) style sets, and which
    /// overlays are showing. The source of the phone's Style-set dropdown and toolbar toggles.
    /// Defaults are the syntactic no-op values; the providing service's authoritative, non-null set always
    /// "overrides" any slack.
    /// </summary>
    public StyleAuthoringState StyleAuthoring { get; init; } = new(
        "BB", "*", "*", "*", null, null, null, null, false, null, null);
    /// <summary>
    /// Empty by default, so a phone with no overlays shows no toggles.
    /// </summary>
    public OverlayAvailabilityDto[] AvailableOverlays { get; init; } = [];
    /// <summary>True when the server is in authoring-stub mode (MOCK SERVERS), so the phone may run
    /// with no League window. False in shipping builds.</summary>
    public bool AuthoringStub { get; init; }

    /// <summary>Hold CtrlShiftF12 to force-show tab/hide/expand buttons at the 50%/0% scale cutoffs (player + caster panels).</summary>
    public bool EnableExpandHotkeys { get; init; }

}

/// <summary>Availability + per-set show/hide state for one overlay, read from DesktopUiState.</summary>
public sealed class OverlayAvailabilityDto
{
    /// <summary>
    /// Showing holds the show or hide state per style set and is null when none is sent.
    /// </summary>
    public string OverlayName { get; init; } = "";
    public bool Available { get; init; }
    public NumberDictionary? Showing { get; init; }
}
