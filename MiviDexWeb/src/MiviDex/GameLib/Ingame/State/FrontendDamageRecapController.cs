using MiviDex.GameLib.Ingame.State.Data;
using MiviDex.GameLib.Ingame.State.Serialization;

namespace MiviDex.GameLib.Ingame.State;

/// <summary>
/// Puts the latest damage event of a kind (a death, an objective) on the frontend's damage recap,
/// or takes it off, in the running game.
/// </summary>
public sealed class FrontendDamageRecapController
{
    private readonly IngameController _ingameController;
    private readonly IngameSerializationManager _serializationManager;

    public FrontendDamageRecapController(IngameController ingameController, IngameSerializationManager serializationManager)
    {
        _ingameController = ingameController;
        _serializationManager = serializationManager;
    }

    /// <summary>
    /// The event shown; null (nothing changes) without a running game or such an event.
    /// </summary>
    public DamageEventHistoryEntry? ShowLatest(DamageEventType eventType, ObjectiveRecapDisplayMode? displayMode)
    {
        if (!_ingameController.TryGetState(out var source) || source is not IngameState state)
            return null;

        var latest = state.TransitionData.DamageTracker.GetLatestEventByType(eventType);
        if (latest != null)
            _serializationManager.ShowDamageRecap(latest.Id, displayMode, state.CurrentGameInfo.Value?.GameTime ?? 0f);
        return latest;
    }

    public void Hide()
    {
        var gameTime = _ingameController.TryGetState(out var state) ? state?.CurrentGameInfo.Value?.GameTime ?? 0f : 0f;
        _serializationManager.HideDamageRecap(gameTime);
    }
}
