namespace MiviDex.Web.Config.Style.Ingame;

/// <summary>
/// How a cinematic transitions into and out of the full-cinematic look (skybox + free camera + the cast removed).
/// </summary>
#pragma warning restore BB001
public enum TransitionType
{
    /// <summary>Instant switch with no effect.</summary>
    Cut,

    /// <summary>Crossfade between the two looks.</summary>
    Fade,

    /// <summary>Slide in/out the way the Player Tracker does, over the same border-stat rectangles.</summary>
    Slide,

    /// <summary>Zoom in/out the way the Player Tracker does, over the same border-stat rectangles.</summary>
    Zoom
}
