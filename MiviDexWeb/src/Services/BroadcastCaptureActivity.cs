using MiviDex.Common.Runtime;
using MiviDex.GameLib.Ingame;

namespace MiviDex.Web.Services;

/// <summary>
/// Capture is on while a real game is followed in a mode that captures automatically; the
/// authoring game is the one the scene editor's game session started and still runs.
/// </summary>
public sealed class BroadcastCaptureActivity : IBroadcastCaptureActivity
{
    private readonly IServiceProvider _services;
    private readonly BroadcastRuntimeContext _runtimeContext;

    public BroadcastCaptureActivity(IServiceProvider services, BroadcastRuntimeContext runtimeContext)
    {
        _services = services;
        _runtimeContext = runtimeContext;
    }

    // Both are resolved when asked, not at construction: the in-game controller and the game
    // session depend on services that depend on the runtime mode service, which depends on this.
    public bool IsActive =>
        _runtimeContext.AllowsAutomaticCapture
        && _services.GetService<IngameController>() is { } controller
        && controller.IsInGame
        && !controller.TryGetMocking(out _);

    public bool IsAuthoringGameRunning =>
        _services.GetService<IGameSessionService>()?.GetStatus().IsOwnedProcessRunning == true;
}
