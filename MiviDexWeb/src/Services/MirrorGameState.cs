namespace MiviDex.Web.Services;

/// <summary>
/// The state of the game's webview page load.
/// </summary>
public enum MirrorGameState : byte
{
    /// <summary>
    /// Byte-backed; members are in load order.
    /// </summary>
    Loading,
    Connecting,
    Running,
    Finished,
}
