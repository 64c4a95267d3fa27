using System.Collections.Concurrent;
using MiviDex.GameLib.Ingame.Config;
using MiviDex.GameLib.Ingame.State.Data;
using MiviDex.GameLib.Ingame.State.Serialization.ChampionDetail;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.GameLib.Ingame.State.Serialization;

/// <summary>
/// Holds which overlays show (the common conditions, and those a single overlay client set) and,
/// in the background, hands the overlays a new state of the running or mocked game every state
/// update interval. A change of the conditions is handed on at once.
/// </summary>
public sealed class IngameSerializationManager : BackgroundService
{
    private readonly IngameController _ingameController;
    private readonly IngameConfigFile _config;
    private readonly ILogger<IngameSerializationManager> _logger;
    private readonly Lock _lock = new();
    private readonly ConcurrentDictionary<string, IngameStateSerializationData> _clientConditions = new();
    private readonly IngameStateSerializationData _common = new();
    private IngameEventSelection _selection = new();
    private HashSet<string> _disabledOverlays = new();
    private ChampionDetailMode _championDetailMode = ChampionDetailMode.Hidden;
    private int? _championDetailManualIndex;
    private int _rosterVersion;

    /// <summary>
    /// Raised with the new champion detail state whenever it changed.
    /// </summary>
    public event Action<ChampionDetailStateSnapshot>? ChampionDetailStateChanged;

    /// <summary>
    /// Raised when the set of overlays that may not show changed.
    /// </summary>
    public event EventHandler<UpdatedDisabledOverlaysEventArgs>? UpdateDisabledOverlays;

    public IngameSerializationManager(IngameController ingameController, IngameConfigFile config, ILogger<IngameSerializationManager> logger)
    {
        _ingameController = ingameController;
        _config = config;
        _logger = logger;
        // Picked events belong to the game they were recorded in.
        _ingameController.GameStarted += (_, _) =>
        {
            lock (_lock)
            {
                _selection = new IngameEventSelection();
                _rosterVersion++;
            }
            ChampionDetailStateChanged?.Invoke(GetChampionDetailStateSnapshot());
        };
    }

    /// <summary>
    /// The conditions every overlay client follows. Callers change the teamfight view and the
    /// damage window on it directly; the next state handed to the overlays follows them.
    /// </summary>
    public IngameStateSerializationData Common => _common;

    public bool IsOverlayVisible(string overlayName)
    {
        lock (_lock) return _common.GetActiveOverlays().Contains(overlayName);
    }

    /// <summary>
    /// Shows or hides the overlays that the update sets, at the given game time, and hands the
    /// overlays the changed state.
    /// </summary>
    public void UpdateSerializationCondition(IngameStateSerializationData data, float gameTime)
    {
        lock (_lock)
        {
            _common.Apply(data);
            HideDisabled();
        }
        _logger.LogDebug("Overlay conditions changed at game time {GameTime}", gameTime);
        PublishState();
    }

    /// <summary>
    /// Shows the damage recap of the given event, in the given way.
    /// </summary>
    public void ShowDamageRecap(int eventId, ObjectiveRecapDisplayMode? displayMode, float gameTime) =>
        Select(selection => selection with { DamageRecapEventId = eventId, DamageRecapDisplayMode = displayMode },
            new IngameStateSerializationData { DamageRecap = new() { Show = true } }, gameTime);

    public void HideDamageRecap(float gameTime) =>
        Select(selection => selection with { DamageRecapEventId = null, DamageRecapDisplayMode = null },
            new IngameStateSerializationData { DamageRecap = new() { Show = false } }, gameTime);

    /// <summary>
    /// Shows the damage done to the objective of the given event.
    /// </summary>
    public void ShowObjectiveDps(int eventId, float gameTime) =>
        Select(selection => selection with { ObjectiveDpsEventId = eventId },
            new IngameStateSerializationData { ObjectiveDps = new() { Show = true } }, gameTime);

    public void HideObjectiveDps(float gameTime) =>
        Select(selection => selection with { ObjectiveDpsEventId = null },
            new IngameStateSerializationData { ObjectiveDps = new() { Show = false } }, gameTime);

    /// <summary>
    /// Shows the timeline of the given tracked teamfight.
    /// </summary>
    public void ShowTeamfightTimeline(int eventId, float gameTime) =>
        Select(selection => selection with { TeamfightEventId = eventId },
            new IngameStateSerializationData { TeamfightTimeline = new() { Show = true } }, gameTime);

    public void HideTeamfightTimeline(float gameTime) =>
        Select(selection => selection with { TeamfightEventId = null },
            new IngameStateSerializationData { TeamfightTimeline = new() { Show = false } }, gameTime);

    private void Select(Func<IngameEventSelection, IngameEventSelection> change, IngameStateSerializationData showing, float gameTime)
    {
        lock (_lock) _selection = change(_selection);
        UpdateSerializationCondition(showing, gameTime);
    }

    public ChampionDetailStateSnapshot GetChampionDetailStateSnapshot()
    {
        lock (_lock)
        {
            var visible = _common.ChampionDetail?.Show == true;
            var (resolved, rule) = _championDetailMode switch
            {
                ChampionDetailMode.Manual when _championDetailManualIndex is { } index => ((int?)index, "manual"),
                ChampionDetailMode.Auto or ChampionDetailMode.Manual => (null, "auto"),
                _ => ((int?)null, (string?)null)
            };
            return new ChampionDetailStateSnapshot(_championDetailMode, _championDetailManualIndex, resolved, rule, visible, _rosterVersion);
        }
    }

    /// <summary>
    /// Shows the champion detail overlay, its player picked on its own.
    /// </summary>
    public void ShowChampionDetailAuto(float gameTime) =>
        ChangeChampionDetail(() =>
        {
            _championDetailMode = ChampionDetailMode.Auto;
            _championDetailManualIndex = null;
        }, true, gameTime);

    /// <summary>
    /// Shows the champion detail overlay for the player at the index (0 to 9).
    /// </summary>
    public void ShowChampionDetailManual(int playerIndex, float gameTime) =>
        ChangeChampionDetail(() =>
        {
            _championDetailMode = ChampionDetailMode.Manual;
            _championDetailManualIndex = playerIndex;
        }, true, gameTime);

    /// <summary>
    /// Drops the pinned player; the overlay picks its player on its own again.
    /// </summary>
    public void ClearChampionDetailManual(float gameTime) =>
        ChangeChampionDetail(() =>
        {
            _championDetailMode = ChampionDetailMode.Auto;
            _championDetailManualIndex = null;
        }, null, gameTime);

    /// <summary>
    /// Hides the champion detail overlay and keeps its mode.
    /// </summary>
    public void HideChampionDetail(float gameTime) => ChangeChampionDetail(() => { }, false, gameTime);

    private void ChangeChampionDetail(Action change, bool? show, float gameTime)
    {
        lock (_lock) change();
        UpdateSerializationCondition(new IngameStateSerializationData
        {
            ChampionDetail = show is { } visible ? new IngameStateSerializationData.IngameStateSettingsWrapper { Show = visible } : null
        }, gameTime);
        ChampionDetailStateChanged?.Invoke(GetChampionDetailStateSnapshot());
    }

    /// <summary>
    /// Sets the overlays that may not show (unknown names are left out): they are hidden now and
    /// stay hidden until they are allowed again.
    /// </summary>
    public void SetDisabledOverlays(IEnumerable<string> overlayNames)
    {
        var names = overlayNames.Where(IngameStateSerializationData.OverlayNames.Contains).ToHashSet();
        lock (_lock)
        {
            if (names.SetEquals(_disabledOverlays))
                return;
            _disabledOverlays = names;
            HideDisabled();
        }

        var ordered = IngameStateSerializationData.OverlayNames.Where(names.Contains).ToList();
        UpdateDisabledOverlays?.Invoke(this, new UpdatedDisabledOverlaysEventArgs(
            ordered.Select(name => IngameStateSerializationData.OverlayNames.ToList().IndexOf(name)).ToList())
        {
            DisabledOverlayNames = ordered
        });
        PublishState();
    }

    private void HideDisabled()
    {
        var hide = new IngameStateSerializationData();
        foreach (var name in _disabledOverlays)
            typeof(IngameStateSerializationData).GetProperty(name)!.SetValue(hide, new IngameStateSerializationData.IngameStateSettingsWrapper { Show = false });
        _common.Apply(hide);
    }

    /// <summary>
    /// The side info page the shown side info overlay asks for; None when none shows.
    /// </summary>
    public IngameSideInfoPage.IngameSideInfoPageType GetActiveSideInfoType()
    {
        IngameStateSerializationData common;
        lock (_lock) common = _common.Clone();
        return common switch
        {
            { SideInfoRoleQuest.Show: true } => IngameSideInfoPage.IngameSideInfoPageType.RoleQuest,
            { SideInfoCreepscore.Show: true } => IngameSideInfoPage.IngameSideInfoPageType.Creepscore,
            { SideInfoGold.Show: true } => IngameSideInfoPage.IngameSideInfoPageType.Gold,
            { SideInfoExp.Show: true } => IngameSideInfoPage.IngameSideInfoPageType.Exp,
            { SideInfoDamage.Show: true } => IngameSideInfoPage.IngameSideInfoPageType.Damage,
            { SideInfoTowerPlatings.Show: true } => IngameSideInfoPage.IngameSideInfoPageType.TowerPlatings,
            _ => IngameSideInfoPage.IngameSideInfoPageType.None
        };
    }

    public bool TryAddSerializationCondition(string socketId, IngameStateSerializationData data)
    {
        if (string.IsNullOrWhiteSpace(socketId))
            return false;
        _clientConditions[socketId] = data;
        return true;
    }

    public bool TryGetSerializationCondition(string socketId, out IngameStateSerializationData? data) =>
        _clientConditions.TryGetValue(socketId, out data);

    /// <summary>
    /// Hands the overlays the current state of the game, when one runs.
    /// </summary>
    public IngameStateUpdateData? PublishState()
    {
        if (!_ingameController.TryGetState(out var source) || source is not IngameState state)
            return null;
        IngameEventSelection selection;
        IngameStateSerializationData common;
        lock (_lock)
        {
            common = _common.Clone();
            selection = _selection with
            {
                ChampionDetailPlayerIndex = _championDetailMode == ChampionDetailMode.Manual ? _championDetailManualIndex : null
            };
        }
        return state.Publish(common, selection);
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var timer = new PeriodicTimer(TimeSpan.FromMilliseconds(Math.Max(50, _config.StateUpdateIntervalInMilliseconds)));
        while (await timer.WaitForNextTickAsync(stoppingToken))
        {
            try
            {
                PublishState();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to hand the in-game state to the overlays");
            }
        }
    }

    /// <summary>
    /// The overlays that may not show, by number (their place in IngameStateSerializationData's
    /// overlay list) and by name.
    /// </summary>
    public class UpdatedDisabledOverlaysEventArgs : EventArgs
    {
        public UpdatedDisabledOverlaysEventArgs()
        {
        }

        public UpdatedDisabledOverlaysEventArgs(List<int> disabledOverlayIds)
        {
            DisabledOverlayIds = disabledOverlayIds;
        }

        public List<int> DisabledOverlayIds { get; set; } = new();

        public List<string> DisabledOverlayNames { get; set; } = new();
    }
}
