/*
 * Read-only flags showing whether broadcast capture is active and whether an authoring game is
 * running.
 */
namespace MiviDex.Web.Services;

public interface IBroadcastCaptureActivity
{
    bool IsActive { get; }
    bool IsAuthoringGameRunning { get; }
}
