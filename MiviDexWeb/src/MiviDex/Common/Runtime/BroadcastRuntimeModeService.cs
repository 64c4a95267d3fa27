using MiviDex.Web.Services;
using Microsoft.Extensions.Logging;

namespace MiviDex.Common.Runtime;

/// <summary>
/// Switches the runtime mode. Leaving Broadcast while capture is on needs the caller's
/// confirmation; leaving Authoring is refused while the authoring game still runs. An authoring
/// session returns to the mode that was in force when it began.
/// </summary>
public sealed class BroadcastRuntimeModeService
{
    private readonly BroadcastRuntimeContext _context;
    private readonly IBroadcastCaptureActivity? _captureActivity;
    private readonly ILogger<BroadcastRuntimeModeService>? _logger;
    private readonly Lock _lock = new();
    /// <summary>
    /// Falls back to Broadcast when Authoring was not entered through TrySetMode on this instance.
    /// </summary>
    private BroadcastRuntimeMode _modeBeforeAuthoring = BroadcastRuntimeMode.Broadcast;

    public BroadcastRuntimeModeService(
        BroadcastRuntimeContext context,
        IBroadcastCaptureActivity? captureActivity = null,
        ILogger<BroadcastRuntimeModeService>? logger = null)
    {
        _context = context;
        _captureActivity = captureActivity;
        _logger = logger;
    }

    public BroadcastRuntimeTransitionResult TrySetMode(BroadcastRuntimeMode mode, bool confirmActiveCapture)
    {
        // The check and the set both happen under _lock, so two concurrent calls cannot both pass
        // the checks on a stale mode.
        lock (_lock)
        {
            var current = _context.Mode;
            // A same-mode request succeeds before any check, so re-entering Authoring never
            // overwrites _modeBeforeAuthoring.
            if (current == mode)
            {
                return BroadcastRuntimeTransitionResult.Ok;
            }

            // Only leaving Broadcast needs confirmation. A null capture activity counts as not
            // capturing.
            if (current == BroadcastRuntimeMode.Broadcast && !confirmActiveCapture && _captureActivity?.IsActive == true)
            {
                return BroadcastRuntimeTransitionResult.Refused(
                    "Capture is active; confirm to leave Broadcast mode while capturing.");
            }

            if (current == BroadcastRuntimeMode.Authoring && _captureActivity?.IsAuthoringGameRunning == true)
            {
                return BroadcastRuntimeTransitionResult.Refused(
                    "The authoring game is still running; stop it before leaving Authoring mode.");
            }

            if (mode == BroadcastRuntimeMode.Authoring)
            {
                // Recorded only after both checks pass, so a refused switch leaves the return
                // target unchanged.
                _modeBeforeAuthoring = current;
            }

            _context.SetMode(mode);
            _logger?.LogInformation("Runtime mode changed from {From} to {To}", current, mode);
            return BroadcastRuntimeTransitionResult.Ok;
        }
    }

    public BroadcastRuntimeTransitionResult BeginAuthoringSession(bool confirmActiveCapture)
    {
        return TrySetMode(BroadcastRuntimeMode.Authoring, confirmActiveCapture);
    }

    public BroadcastRuntimeTransitionResult EndAuthoringSession()
    {
        lock (_lock)
        {
            if (_context.Mode != BroadcastRuntimeMode.Authoring)
            {
                return BroadcastRuntimeTransitionResult.Ok;
            }

            // The lock is re-entrant, so the nested TrySetMode takes _lock again on this thread.
            // Confirmation is forced here, but a running authoring game still causes a refusal.
            return TrySetMode(_modeBeforeAuthoring, confirmActiveCapture: true);
        }
    }
}
