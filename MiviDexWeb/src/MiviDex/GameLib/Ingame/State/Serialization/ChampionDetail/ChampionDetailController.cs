using MiviDex.Common.Hotkey;
using Microsoft.Extensions.Logging;

namespace MiviDex.GameLib.Ingame.State.Serialization.ChampionDetail;

/// <summary>
/// Pins the champion detail overlay to the player a champion detail hotkey or caster command names
/// (HotkeyEventBus.ChampionDetailHotkeyEvent, index 0 to 9) while it is started.
/// </summary>
public sealed class ChampionDetailController : IDisposable
{
    private readonly IngameController _ingameController;
    private readonly IngameSerializationManager _serializationManager;
    private readonly ILogger<ChampionDetailController> _logger;
    /// <summary>
    /// Guards Start and Stop so the handler joins the static event at most once and leaves it once.
    /// </summary>
    private bool _started;

    public ChampionDetailController(IngameController ingameController, IngameSerializationManager serializationManager, ILogger<ChampionDetailController> logger)
    {
        _ingameController = ingameController;
        _serializationManager = serializationManager;
        _logger = logger;
    }

    public void Start()
    {
        if (_started)
            return;
        _started = true;
        // The event is static, so a started controller stays referenced by HotkeyEventBus until
        // Stop or Dispose.
        HotkeyEventBus.ChampionDetailHotkeyEvent += OnChampionDetailHotkey;
    }

    public void Stop()
    {
        if (!_started)
            return;
        _started = false;
        HotkeyEventBus.ChampionDetailHotkeyEvent -= OnChampionDetailHotkey;
    }

    private void OnChampionDetailHotkey(int playerIndex)
    {
        // Without a state or current game info, the overlay is pinned at game time 0.
        var gameTime = _ingameController.TryGetState(out var state) ? state?.CurrentGameInfo.Value?.GameTime ?? 0f : 0f;
        _logger.LogDebug("Champion detail pinned to player {PlayerIndex}", playerIndex);
        _serializationManager.ShowChampionDetailManual(playerIndex, gameTime);
    }

    public void Dispose() => Stop();
}
