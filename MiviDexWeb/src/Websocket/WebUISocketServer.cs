/*
 * Relays application events to every connected web UI websocket client. The constructor subscribes
 * to game, champion-select, database, style, hotkey, telestrator, login and status events, and
 * most handlers wrap their payload in a message and pass it to BroadcastAsync. Each broadcast
 * first reports application lifetime messages to the status service, then drops messages that fail
 * the feature tier check. It serializes a message to UTF-8 JSON once and sends that buffer to a
 * copy of the connection list taken under a lock. New connections join the same list, receive the
 * current game status and status snapshot, and remove themselves when closed, while Close empties
 * the list and disposes each connection.
 */
using System.Text.Json;
using MiviDex.Common.Auth.Services.Login;
using MiviDex.Common.CustomOverlay;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model;
using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.Match;
using MiviDex.Common.Database.Model.Season;
using MiviDex.Common.Database.Model.Team;
using MiviDex.Common.Hotkey;
using MiviDex.Common.Http.WS;
using MiviDex.Common.JsonConverters;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Set;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Data;
using MiviDex.GameLib.Ingame.State.Event;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.GameLib.Pregame.State;
using MiviDex.GameLib.PostGame;
using MiviDex.Web.Config;
using MiviDex.Web.Services;
using MiviDex.Web.Utils;
using MiviDex.Web.Websocket.Messages.Style;
using MiviDex.Web.Websocket.Messages.UI;
using MiviDex.Web.Websocket.Messages.CustomOverlay;
using MiviDex.Web.Websocket.Messages.Hotkeys;
using MiviDex.Web.Websocket.Messages.Ingame;
using MiviDex.Web.Websocket.Messages.PostGame;
using Farsight;
using Farsight.Auth;
using Microsoft.Extensions.Logging;
using StyleVariantManager = MiviDex.Common.Style.StyleVariantManager;
using MiviDex.GameLib.Ingame.State.Transition;
using MiviDex.Common.Config;
using CasterPageSwitchHotkeyEventHandler = MiviDex.Common.Hotkey.CasterPageSwitchHotkeyEventHandler;

namespace MiviDex.Web.Websocket;

/// <summary>
/// Serves as the IWebComponentSocketServer for the web UI, owning the connection list and turning
/// injected service events into outgoing messages.
/// </summary>
public class WebUISocketServer : IWebComponentSocketServer
{
    /// <summary>
    /// Live clients. Every read or change (add, remove, copy, clear) happens inside
    /// _connectionLock, so other code must take the lock before touching it.
    /// </summary>
    private readonly List<WebsocketConnection> _connections = [];
    /// <summary>
    /// EnterScope returns a scope whose disposal releases the lock, so each using block below holds
    /// it only for its braces.
    /// </summary>
    private readonly Lock _connectionLock = new();
    private readonly ILogger<WebUISocketServer> _logger;
    private readonly IngameController _ingameController;
    private readonly AppConfig _appConfig;
    /// <summary>
    /// Raised only through InvokeMessageReceived, with the sending connection as sender.
    /// </summary>
    public event EventHandler<MessageReceivedEventArgs>? MessageReceived;
    /// <summary>
    /// Raised after the socket is already in the list, so handlers see it in GetConnectedClients.
    /// </summary>
    public event EventHandler<ConnectionEventArgs>? ClientConnected;
    /// <summary>
    /// Raised only when the close handler actually removed the socket from the list.
    /// </summary>
    public event EventHandler<ConnectionEventArgs>? ClientDisconnected;
    private readonly PostGameController _postGameController;
    private readonly ChampSelectState _championSelectState;
    private readonly AppStateContext _appCtx;
    private readonly FontManager _fontManager;
    private readonly MatchDatabase _matchDatabase;
    private readonly GameDatabase _gameDatabase;
    private readonly TeamDatabase _teamDatabase;
    private readonly SeasonDatabase _seasonDatabase;
    private readonly DatabaseRefreshService _databaseRefreshService;
    private readonly CloudDbAutoBackupService _cloudDbAutoBackup;
    private readonly StyleVariantManager _styleVariantManager;
    private readonly IFeatureProvider _featureProvider;
    private readonly JsonSerializerOptions _serializationOptions;
    private readonly IngameHotkeyEventHandler _hotkeyEventHandler;
    private readonly IngameSerializationManager _ingameSerializationManager;
    private readonly ILoginService _loginService;
    private readonly TelestratorHotkeyHandler _telestratorHotkeyHandler;
    private readonly AppStatusService _appStatusService;
    /// <summary>
    /// Damage tracker of the running game, attached in OnGameStarted(EventArgs) and detached and
    /// cleared in OnGameEnded. Null when no game is being tracked.
    /// </summary>
    private DamageTracker? _activeDamageTracker;

    public WebUISocketServer(ILogger<WebUISocketServer> logger, IngameController ingameController,
        AppConfig appConfig, FontManager fontManger, MatchDatabase matchDb, GameDatabase gameDb,
        TeamDatabase teamDb, SeasonDatabase seasonDb, DatabaseRefreshService databaseRefreshService,
        CloudDbAutoBackupService cloudDbAutoBackup,
        StyleVariantManager styleVariantManager, ChampSelectState championSelectState,
        AppStateContext appCtx, IngameHotkeyEventHandler hotkeyEventHandler,
        PostGameController postGameController, IFeatureProvider featureProvider,
        ILoginService loginService, IngameSerializationManager ingameSerializationManager,
        BrushPresetsConfig brushPresetsConfig, TelestratorConfig telestratorConfig,
        TelestratorHotkeyHandler telestratorHotkeyHandler, AppStatusService appStatusService)
    {
        _logger = logger;
        _ingameController = ingameController;
        _appConfig = appConfig;
        _fontManager = fontManger;
        _matchDatabase = matchDb;
        _gameDatabase = gameDb;
        _teamDatabase = teamDb;
        _seasonDatabase = seasonDb;
        _databaseRefreshService = databaseRefreshService;
        _cloudDbAutoBackup = cloudDbAutoBackup;
        _appCtx = appCtx;
        _hotkeyEventHandler = hotkeyEventHandler;
        _championSelectState = championSelectState;
        _styleVariantManager = styleVariantManager;
        _postGameController = postGameController;
        _featureProvider = featureProvider;
        _ingameSerializationManager = ingameSerializationManager;
        _loginService = loginService;
        _appStatusService = appStatusService;
        
        // Built once from the feature provider and used by SerializeMessage for every outgoing
        // message.
        _serializationOptions = JsonSerializerOptionsFactory.Create(featureProvider);

        championSelectState.Started += ChampionSelectState_Started;
        championSelectState.Ended += ChampionSelectState_Ended;
        
        // Every status value pushed by this observable is forwarded to clients as a
        // GameStatusMessage.
        ingameController.CurrentGameStatus.Subscribe(OnGameStateChange);

        // This method group binds to the OnGameStarted overload taking EventArgs, which attaches
        // to the damage tracker and sends nothing itself.
        _ingameController.GameStarted += OnGameStarted;
        _ingameController.GameEnded += OnGameEnded;
        _ingameController.GameRewind += OnGameRewound;
        _fontManager.FontsChanged += OnFontsChanged;
        
        _matchDatabase.CurrentMatchChanged += OnCurrentMatchChanged;
        _matchDatabase.MatchAdded += OnMatchAdded;
        _matchDatabase.MatchRemoved += OnMatchRemoved;
        _matchDatabase.MatchUpdated += OnMatchUpdated;
        _matchDatabase.MatchFinished += OnMatchFinished;
        
        // Here the same method name binds to the overload taking GameWithTeams?, because the
        // event's argument type picks the overload. This one broadcasts a Start database update
        // instead.
        _gameDatabase.CurrentGameChanged += OnGameStarted;
        _gameDatabase.GameAdded += OnGameAdded;
        _gameDatabase.GameDeleted += OnGameRemoved;
        _gameDatabase.GameUpdated += OnGameUpdated;
        _gameDatabase.GameFinished += OnGameFinished;
        _gameDatabase.TeamSidesSwapped += OnTeamSidesSwapped;

        _seasonDatabase.SeasonUpdated += OnSeasonUpdated;
        _seasonDatabase.SeasonAdded += OnSeasonAdded;
        _seasonDatabase.SeasonDeleted += OnSeasonDeleted;
        _seasonDatabase.SeasonStarted += OnSeasonStarted;

        _teamDatabase.TeamAdded += OnTeamAdded;
        _teamDatabase.TeamDeleted += OnTeamDeleted;
        _teamDatabase.TeamUpdated += OnTeamUpdated;

        _databaseRefreshService.DatabaseReloaded += OnDatabaseReloaded;

        _cloudDbAutoBackup.StatusChanged += OnCloudDbStatusChanged;
        // StyleSet, HotkeyEventBus and CustomOverlayManager expose static events, so these
        // subscriptions belong to those types rather than to an injected instance.
        StyleSet.StyleSetUpdated += OnStyleSetUpdate;
        _styleVariantManager.StyleVariantUpdated += OnStyleVariantUpdate;
        _hotkeyEventHandler.HotkeyTriggered += OnHotkeyTriggered;
        HotkeyEventBus.CasterPageSwitchEvent += OnCasterPageSwitched;
        CustomOverlayManager.CustomOverlayChanged += OnCustomOverlayChanged;
        _postGameController.ActiveComponentChanged += OnActiveComponentChanged;
        _ingameSerializationManager.UpdateDisabledOverlays += UpdateDisabledOverlays;

        LeagueDrawingConnector.StrokePropertiesChanged += OnStrokePropertiesChanged;
        LeagueConnector.PenEraserStateChangedReceived += OnPenEraserStateChanged;

        // Neither config object is stored in a field. They are used only for these subscriptions,
        // and OnTelestratorConfigChanged reads its values back from the event sender.
        brushPresetsConfig.PresetsChanged += OnBrushPresetsChanged;
        telestratorConfig.ConfigChanged += OnTelestratorConfigChanged;

        _telestratorHotkeyHandler = telestratorHotkeyHandler;
        _telestratorHotkeyHandler.HotkeyFired += OnTelestratorHotkeyFired;

        _loginService.OnUserFeaturesUpdated += OnUserFeaturesUpdated;
        _appStatusService.SnapshotChanged += OnAppStatusChanged;

        // A game may already be running when this server is built, after GameStarted has fired.
        // Calling the handler directly attaches to the running game's damage tracker; passing
        // EventArgs.Empty selects the tracker overload.
        var status = _ingameController.CurrentGameStatus.Value;
        if (status is GameState.INGAME or GameState.WAITINGFORSTATS)
        {
            OnGameStarted(this, EventArgs.Empty);
        }

        _ingameSerializationManager = ingameSerializationManager;
    }

    /// <summary>
    /// These handlers discard the task BroadcastAsync returns, so sending goes on after the event
    /// raiser's call returns.
    /// </summary>
    private void OnAppStatusChanged(AppStatusMessage message) => BroadcastAsync(message);

    private void OnUserFeaturesUpdated(object? sender, UserFeaturesUpdatedEventArgs e)
    {
        BroadcastAsync(new UserFeaturesUpdatedMessage(e.IsStartup, e.Features));
    }

    private void UpdateDisabledOverlays(object? sender, IngameSerializationManager.UpdatedDisabledOverlaysEventArgs e)
    {
        BroadcastAsync(new DisabledOverlayUpdatedMessage(e));
    }

    private void OnActiveComponentChanged(object? sender, ActiveComponentChangedEventArgs e)
    {
        BroadcastAsync(new ActiveComponentChangedMessage(e));
    }

    private void OnStrokePropertiesChanged(object? sender, PartialStrokeProperties e)
    {
        BroadcastAsync(new StrokePropertiesChangedMessage(e));
    }

    private void OnPenEraserStateChanged(object? sender, PenEraserStateChangedEventArgs e)
    {
        BroadcastAsync(new PenEraserStateChangedMessage(e));
    }

    private void OnBrushPresetsChanged(object? sender, BrushPresetsChangedEventArgs e)
    {
        BroadcastAsync(new BrushPresetsChangedMessage(e.Presets));
    }

    private void OnTelestratorConfigChanged(object? sender, TelestratorConfigChangedEventArgs _)
    {
        // Any sender other than a TelestratorConfig is ignored. The message carries the sender's
        // whole current configuration, not anything from the event arguments.
        if (sender is not TelestratorConfig config) return;
        BroadcastAsync(new TelestratorConfigUpdateMessage
        {
            Colors = config.Colors,
            ThicknessPresets = config.ThicknessPresets,
            VanishPresets = config.VanishPresets,
            Hotkeys = config.Hotkeys,
            PresetHotkeys = config.PresetHotkeys,
            DefaultVanishTime = config.DefaultVanishTime,
            DefaultTimeMode = config.DefaultTimeMode,
            AutoActivateDrawingOnToolSelection = config.AutoActivateDrawingOnToolSelection
        });
    }

    private void OnTelestratorHotkeyFired(object? sender, TelestratorHotkeyFiredEventArgs e)
    {
        BroadcastAsync(new TelestratorHotkeyFiredMessage(e));
    }

    /// <summary>
    /// Reports NONE only if no game has started. If the ingame status has moved on, for example to
    /// INGAME, nothing is sent here and the status subscription reports the game instead.
    /// </summary>
    private void ChampionSelectState_Ended(object? sender, GameLib.Pregame.Events.ChampSelectEndedEventArgs e)
    {
        if (_ingameController.CurrentGameStatus.Value != GameState.NONE)
        {
            return;
        }

        BroadcastAsync(new GameStatusMessage(GameState.NONE));
    }

    /// <summary>
    /// Champion select never overrides a running game: while INGAME or WAITINGFORSTATS nothing is
    /// sent. Otherwise a mock start is reported as PREGAME with the message's second argument set
    /// to true, and a real start as CHAMPSELECT.
    /// </summary>
    private void ChampionSelectState_Started(object? sender, GameLib.Pregame.Events.ChampSelectStartedEventArgs e)
    {
        var state = _ingameController.CurrentGameStatus.Value;
        if (state is GameState.INGAME or GameState.WAITINGFORSTATS)
        {
            return;
        }

        if (e.IsMock)
        {
            BroadcastAsync(new GameStatusMessage(GameState.PREGAME, true));
            return;
        }
        
        BroadcastAsync(new GameStatusMessage(GameState.CHAMPSELECT));
    }

    private void OnStyleVariantUpdate(object? sender, StyleVariantUpdatedEventArgs e)
    {
        BroadcastAsync(new StyleVariantUpdateMessage(e));
    }

    private void OnTeamUpdated(object? sender, TeamWithMembers e)
    {
        BroadcastAsync(new TeamDatabaseUpdateMessage(e, DatabaseUpdateType.Update));
    }

    private void OnTeamDeleted(object? sender, TeamWithMembers e)
    {
        BroadcastAsync(new TeamDatabaseUpdateMessage(e, DatabaseUpdateType.Remove));
    }

    private void OnTeamAdded(object? sender, TeamWithMembers e)
    {
        BroadcastAsync(new TeamDatabaseUpdateMessage(e, DatabaseUpdateType.Add));
    }

    private void OnDatabaseReloaded(object? sender, EventArgs e)
    {
        BroadcastAsync(new DatabaseReloadedMessage());
    }

    /// <summary>
    /// The event carries no data, so the message reads the backup service's current values at the
    /// moment of the event.
    /// </summary>
    private void OnCloudDbStatusChanged(object? sender, EventArgs e)
    {
        BroadcastAsync(new DbCloudSyncStatusMessage(
            _cloudDbAutoBackup.HasLocalChanges, _cloudDbAutoBackup.LastBackupAt, _cloudDbAutoBackup.IsBackingUp));
    }

    private void OnSeasonStarted(object? sender, SeasonData e)
    {
        BroadcastAsync(new SeasonDatabaseUpdateMessage(e, DatabaseUpdateType.Start));
    }

    private void OnSeasonDeleted(object? sender, SeasonData e)
    {
        BroadcastAsync(new SeasonDatabaseUpdateMessage(e, DatabaseUpdateType.Remove));
    }

    private void OnSeasonAdded(object? sender, SeasonData e)
    {
        BroadcastAsync(new SeasonDatabaseUpdateMessage(e, DatabaseUpdateType.Add));
    }

    private void OnSeasonUpdated(object? sender, SeasonData e)
    {
        BroadcastAsync(new SeasonDatabaseUpdateMessage(e, DatabaseUpdateType.Update));
    }

    private void OnGameUpdated(object? sender, GameWithTeams e)
    {
        BroadcastAsync(new GameDatabaseUpdateMessage(e, DatabaseUpdateType.Update));
    }

    private void OnGameFinished(object? sender, GameWithTeams e)
    {
        BroadcastAsync(new GameDatabaseUpdateMessage(e, DatabaseUpdateType.End));       
    }

    private void OnTeamSidesSwapped(object? sender, GameWithTeams e)
    {
        BroadcastAsync(new GameTeamSidesSwappedMessage(e));
    }

    private void OnGameRemoved(object? sender, GameWithTeams e)
    {
        BroadcastAsync(new GameDatabaseUpdateMessage(e, DatabaseUpdateType.Remove));
    }

    private void OnGameAdded(object? sender, GameWithTeams e)
    {
        BroadcastAsync(new GameDatabaseUpdateMessage(e, DatabaseUpdateType.Add));
    }

    /// <summary>
    /// When the current game is cleared, the argument is null and clients are sent nothing.
    /// </summary>
    private void OnGameStarted(object? sender, GameWithTeams? e)
    {
        if (e == null) return;
        
        BroadcastAsync(new GameDatabaseUpdateMessage(e, DatabaseUpdateType.Start));
    }

    /// <summary>
    /// An inactive current match is reported as End, the same type OnMatchFinished sends, and an
    /// active one as Start.
    /// </summary>
    private void OnCurrentMatchChanged(object? sender, MatchWithGamesAndTeams e)
    {
        if (!e.IsActive)
        {
            BroadcastAsync(new MatchDatabaseUpdateMessage(e, DatabaseUpdateType.End));
            return;
        }
        
        BroadcastAsync(new MatchDatabaseUpdateMessage(e, DatabaseUpdateType.Start));
    }

    private void OnMatchAdded(object? sender, MatchWithGamesAndTeams e)
    {
        BroadcastAsync(new MatchDatabaseUpdateMessage(e, DatabaseUpdateType.Add));
    }

    private void OnMatchRemoved(object? sender, MatchWithGamesAndTeams e)
    {
        BroadcastAsync(new MatchDatabaseUpdateMessage(e, DatabaseUpdateType.Remove));
    }

    private void OnMatchUpdated(object? sender, MatchWithGamesAndTeams e)
    {
        BroadcastAsync(new MatchDatabaseUpdateMessage(e, DatabaseUpdateType.Update));
    }

    private void OnMatchFinished(object? sender, MatchWithGamesAndTeams e)
    {
        BroadcastAsync(new MatchDatabaseUpdateMessage(e, DatabaseUpdateType.End));
    }

    private void OnFontsChanged(object? sender, IEnumerable<string> e)
    {
        BroadcastAsync(new FontsChangedMessage()
        {
            Fonts = e
        });
    }

    private void OnGameStateChange(GameState state)
    {
        BroadcastAsync(new GameStatusMessage(state));
    }
    
    /// <summary>
    /// Obtains the running game's state and subscribes to its damage tracker so each new damage
    /// entry is broadcast. If the state cannot be read, the error is logged and
    /// _activeDamageTracker keeps its previous value.
    /// </summary>
    private void OnGameStarted(object? sender, EventArgs e)
    {
        if (!_ingameController.TryGetState(out var state))
        {
            _logger.LogError("Failed to get ingame state");
            return;
        }
        
        _activeDamageTracker = state.TransitionData.DamageTracker;
        _activeDamageTracker.DamageEventAdded += OnDamageEventAdded;
    }

    private void OnGameEnded(object? sender, GameEndedEventArgs e)
    {
        // The null-conditional unsubscribe covers a game that ended without a tracker ever being
        // attached. Dropping the reference stops the old game's damage events from reaching
        // clients.
        _activeDamageTracker?.DamageEventAdded -= OnDamageEventAdded;
        _activeDamageTracker = null;
    }
    
    private void OnGameRewound(object? sender, GameRewindEventArgs e)
    {
        BroadcastAsync(new IngameRewindMessage(e));
    }

    private void OnDamageEventAdded(object? sender, DamageEventHistoryEntry entry)
    {
        BroadcastAsync(new DamageEventHistoryUpdateMessage(entry));
    }

    private void OnStyleSetUpdate(object? sender, StyleSetUpdatedEventArgs e)
    {
        BroadcastAsync(new StyleSetUpdatedMessage(e));
    }

    private void OnCustomOverlayChanged(object? sender, CustomOverlayChangedEventArgs e)
    {
        var message = new CustomOverlayUpdateMessage();
        // Each overlay is turned into a descriptor before sending, so clients receive descriptors
        // rather than the overlay objects themselves.
        message.Overlays = e.Overlays.Select(CustomOverlayDescriptor.FromOverlay).ToList();
        BroadcastAsync(message);
    }

    private void OnHotkeyTriggered(object? sender, IngameHotkeyEventHandler.HotkeyTriggeredEventArgs e)
    {
        BroadcastAsync(new HotkeyFiredMessage(e));
    }

    private void OnCasterPageSwitched(string pageId)
    {
        BroadcastAsync(new CasterPageSwitchedMessage(pageId));
    }

    /// <summary>
    /// Order matters: the socket joins the list under the lock, ClientConnected fires, the close
    /// handler is registered, and then the initial messages go to this socket only. Because the
    /// socket is listed first, a broadcast on another thread can reach it before those initial
    /// messages.
    /// </summary>
    public void AddWebsocketConnection(WebsocketConnection socket)
    {
        _logger.LogInformation("New websocket client {Id} connected", socket.Id);

        using (_connectionLock.EnterScope())
        {
            _connections.Add(socket);
        }

        ClientConnected?.Invoke(this, new ConnectionEventArgs(socket));

        // Removal happens under the lock, but logging and ClientDisconnected run after it is
        // released. If the socket is no longer listed, for example because Close already cleared
        // the list, only a warning is logged and ClientDisconnected is not raised.
        socket.OnConnectionClosed += (sender, args) =>
        {
            using (_connectionLock.EnterScope())
            {
                var res = _connections.Remove(socket);
                if (res == false)
                {
                    _logger.LogWarning("Failed to remove connection {Id}", socket.Id);
                    return;
                }
            }

            _logger.LogDebug("Client {Id} removed", socket.Id);
            ClientDisconnected?.Invoke(this, new ConnectionEventArgs(socket));
        };

        // Broadcasts report only changes, so a new client is sent the current game status, with
        // the mock flag from the app context, and the current status snapshot.
        socket.SendMessage(new GameStatusMessage(_ingameController.CurrentGameStatus.Value, _appCtx.IsMockingIngame()));
        socket.SendMessage(_appStatusService.GetSnapshot());
    }

    private ArraySegment<byte> SerializeMessage(IWebsocketMessage message)
    {
        // Pass the runtime type so wrapper messages serialize all their fields rather than only
        // the base contract's.
        var json = JsonSerializer.Serialize(message, message.GetType(), _serializationOptions);
        // The byte length, not the string length, sizes the segment, since non-ASCII characters
        // take more than one UTF-8 byte. For example, a six-character string with one two-byte
        // character gives a seven-byte segment.
        var jsonBytes = System.Text.Encoding.UTF8.GetBytes(json);
        return new ArraySegment<byte>(jsonBytes, 0, jsonBytes.Length);
    }

    /// <summary>
    /// Synchronous form of BroadcastAsync: it blocks until every send finishes. If any send faults,
    /// WaitAll throws an AggregateException that is caught and logged, so the caller never sees it
    /// and the other sends are still awaited.
    /// </summary>
    public void Broadcast(IWebsocketMessage message)
    {
        // The status service sees lifetime messages before the tier check, so it records them even
        // when clients are not sent the message.
        ObserveStatusMessage(message);
        if (!WebsocketMessageTierHelper.ShouldSendMessage(message, _featureProvider))
        {
            return;
        }

        var tasks = new List<Task>();
        // Serialized once and the same buffer is shared by all sends, so the cost does not grow
        // with the client count.
        var jsonBuffer = SerializeMessage(message);

        WebsocketConnection[] connectionsSnapshot;
        using (_connectionLock.EnterScope())
        {
            // Sending from a copy keeps the lock out of network I/O and lets connections join or
            // leave while a broadcast is running. With no clients the copy is empty and WaitAll
            // returns at once.
            connectionsSnapshot = _connections.ToArray();
        }

        foreach (var connection in connectionsSnapshot)
        {
            tasks.Add(connection.SendData(jsonBuffer));
        }
        
        try
        {
            Task.WaitAll(tasks.ToArray());
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error broadcasting message");
        }
    }

    /// <summary>
    /// Same steps as Broadcast, but returns the combined send task instead of blocking. With zero
    /// clients WhenAll over an empty array returns an already-completed task.
    /// </summary>
    public Task BroadcastAsync(IWebsocketMessage message)
    {
        ObserveStatusMessage(message);
        if (!WebsocketMessageTierHelper.ShouldSendMessage(message, _featureProvider))
        {
            return Task.CompletedTask;
        }

        var tasks = new List<Task>();
        var jsonBuffer = SerializeMessage(message);

        WebsocketConnection[] connectionsSnapshot;
        using (_connectionLock.EnterScope())
        {
            connectionsSnapshot = _connections.ToArray();
        }

        foreach (var connection in connectionsSnapshot)
        {
            tasks.Add(connection.SendData(jsonBuffer));
        }
        
        try
        {
            // WhenAll returns a task rather than throwing for faulted sends, so send failures show
            // up only when the returned task is awaited, not in this catch.
            return Task.WhenAll(tasks.ToArray());
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error broadcasting message");
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Detaches from status snapshots, then empties the list under the lock and disposes the taken
    /// connections outside it. A dispose error is logged at debug level and the loop goes on to the
    /// rest.
    /// </summary>
    public void Close()
    {
        _logger.LogInformation("Closing WebUI Socket Server");
        _appStatusService.SnapshotChanged -= OnAppStatusChanged;

        List<WebsocketConnection> connectionsToClose;
        using (_connectionLock.EnterScope())
        {
            connectionsToClose = _connections.ToList();
            _connections.Clear();
        }

        _logger.LogInformation("Disposing {Count} WebSocket connections", connectionsToClose.Count);
        foreach (var connection in connectionsToClose)
        {
            try
            {
                connection.Dispose();
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "Error disposing connection {Id}", connection.Id);
            }
        }

        _logger.LogInformation("WebUI closed");
    }

    /// <summary>
    /// Returns a copy made under the lock, so callers can enumerate it while clients connect or
    /// disconnect.
    /// </summary>
    public IEnumerable<WebsocketConnection> GetConnectedClients()
    {
        using (_connectionLock.EnterScope())
        {
            return [.. _connections];
        }
    }

    /// <summary>
    /// Public entry point for raising MessageReceived. The connection becomes the event sender, and
    /// the type argument is passed through with the message.
    /// </summary>
    public void InvokeMessageReceived(WebsocketConnection sender, IWebsocketMessage message, Type t)
    {
        MessageReceived?.Invoke(sender, new MessageReceivedEventArgs(message, t));
    }

    /// <summary>
    /// Only ApplicationLifetimeMessage is passed to the status service, which receives its inner
    /// Message. All other message types pass through unchanged.
    /// </summary>
    private void ObserveStatusMessage(IWebsocketMessage message)
    {
        if (message is ApplicationLifetimeMessage lifetime)
        {
            _appStatusService.ObserveApplicationLifetime(lifetime.Message);
        }
    }
}
