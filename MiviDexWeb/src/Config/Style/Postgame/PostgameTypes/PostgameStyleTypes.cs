using System.Text.Json.Serialization;

namespace MiviDex.Web.Config.Style.Postgame.PostgameTypes;
/// <summary>
/// How the combined postgame view switches between states; Stinger plays a transition clip over the
/// change.
/// </summary>
public enum CombinedViewTransitionType { Cut, Fade, Stinger }

/// <summary>
/// Stats a season leaderboard can rank players by; the trailing comments give the label each stat
/// shows as.
/// </summary>
public enum SeasonLeaderboardStat
{
    KdaRatio,
    WinRate,
    Kills,
    Assists,
    KillParticipation,  // KP%
    DamageShare,        // DMG%
    CsPerMinute,        // CS/min
    GoldPerMinute,      // Gold/min
    DamagePerMinute,    // DPM
    VisionScorePerGame, // VS
    GamesPlayed
}

/// <summary>
/// Serialized by member name, so renaming a member breaks stored style JSON while reordering does
/// not.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ScoreDisplayMode
{
    Dots,
    Squares,
    Diamonds,
    Numbers
}

/// <summary>
/// Serialized by name like ScoreDisplayMode, so the member names are part of the saved style
/// format.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ScoreDotBorderMode
{
    /// <summary>Render dot borders whenever BorderThickness > 0 (matches authored intent exactly).</summary>
    Always,
    /// <summary>Render dot borders only on empty/unfilled dots.</summary>
    EmptyOnly,
    /// <summary>Never render dot borders.</summary>
    Never
}
