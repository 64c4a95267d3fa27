namespace MiviDex.GameLib.Ingame.State.Serialization;

/// <summary>
/// Which in-game overlays show, read from and set through the serialization manager's common
/// conditions at the running game's clock.
/// </summary>
public sealed class IngameOverlayStateService
{
    private readonly IngameSerializationManager _serializationManager;
    private readonly IngameOverlayRegistry _registry;
    private readonly IngameController _ingameController;

    public IngameOverlayStateService(IngameSerializationManager serializationManager, IngameOverlayRegistry registry, IngameController ingameController)
    {
        _serializationManager = serializationManager;
        _registry = registry;
        _ingameController = ingameController;
    }

    public IReadOnlyList<string> GetShowingOverlays() =>
        _registry.OverlayNames.Where(_serializationManager.IsOverlayVisible).ToList();

    /// <summary>
    /// Shows or hides the named overlay; false for a name no overlay has.
    /// </summary>
    public bool SetShowing(string overlayName, bool show)
    {
        if (!_registry.IsKnown(overlayName))
            return false;

        var update = new IngameStateSerializationData();
        typeof(IngameStateSerializationData).GetProperty(overlayName)!
            .SetValue(update, new IngameStateSerializationData.IngameStateSettingsWrapper { Show = show });
        var gameTime = _ingameController.TryGetState(out var state) ? state?.CurrentGameInfo.Value?.GameTime ?? 0f : 0f;
        _serializationManager.UpdateSerializationCondition(update, gameTime);
        return true;
    }
}
