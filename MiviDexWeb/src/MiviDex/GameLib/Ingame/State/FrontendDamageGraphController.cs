using MiviDex.GameLib.Ingame.State.Serialization;

namespace MiviDex.GameLib.Ingame.State;

/// <summary>
/// Opens and closes the damage window that the frontend's damage graphs count damage in, from the
/// running game's clock.
/// </summary>
public sealed class FrontendDamageGraphController
{
    private readonly IngameController _ingameController;
    private readonly IngameSerializationManager _serializationManager;

    public FrontendDamageGraphController(IngameController ingameController, IngameSerializationManager serializationManager)
    {
        _ingameController = ingameController;
        _serializationManager = serializationManager;
    }

    /// <summary>
    /// Opens a window from now up to the given end, or running on; false without a running game.
    /// </summary>
    public bool StartTracking(float? customEndTime)
    {
        if (!_ingameController.TryGetState(out var state) || state?.CurrentGameInfo.Value is not { } snapshot)
            return false;

        _serializationManager.Common.StartDamageTracking(snapshot.GameTime, customEndTime);
        _serializationManager.PublishState();
        return true;
    }

    public void StopTracking()
    {
        _serializationManager.Common.StopDamageTracking();
        _serializationManager.PublishState();
    }
}
