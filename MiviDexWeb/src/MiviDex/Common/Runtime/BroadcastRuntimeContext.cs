namespace MiviDex.Common.Runtime;

/// <summary>
/// The current runtime mode and what it lets through. Only <see cref="BroadcastRuntimeModeService"/>
/// changes the mode; everything else reads it.
/// </summary>
public sealed class BroadcastRuntimeContext
{
    private volatile BroadcastRuntimeMode _mode = BroadcastRuntimeMode.Broadcast;

    public BroadcastRuntimeMode Mode => _mode;

    /// <summary>
    /// Raised after the mode changed, with the new mode.
    /// </summary>
    public event Action<BroadcastRuntimeMode>? ModeChanged;

    /// <summary>
    /// Capture of game data starts on its own only while broadcasting.
    /// </summary>
    public bool AllowsAutomaticCapture => _mode == BroadcastRuntimeMode.Broadcast;

    /// <summary>
    /// Webhooks, hosted capture and other effects outside this machine run only while broadcasting.
    /// </summary>
    public bool AllowsExternalEffects => _mode == BroadcastRuntimeMode.Broadcast;

    /// <summary>
    /// The overlay pages and their sockets are served in every mode but Inactive.
    /// </summary>
    public bool AllowsBroadcastSurfaces => _mode != BroadcastRuntimeMode.Inactive;

    internal void SetMode(BroadcastRuntimeMode mode)
    {
        if (_mode == mode)
        {
            return;
        }

        _mode = mode;
        ModeChanged?.Invoke(mode);
    }
}
