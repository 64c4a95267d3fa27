/*
 * Turns in-game, champion-select and stored-game events into JSON webhook deliveries, but only
 * while the broadcast feature is available. When the feature becomes available, handlers attach to
 * the in-game controller, the champion-select state and the game database. Revoking it detaches
 * them, drops the live game-update subscription and clears the delivery queues. Each handler
 * builds an event name and payload, mostly through WebhookEventMapper, and calls Publish. Publish
 * snapshots the endpoints, keeps those that are enabled and subscribed, serializes one envelope
 * and enqueues it for each. Mock flags are remembered per game and per champion select, so later
 * events inherit them and are filtered unless mock sending is configured.
 */
using System.Reactive.Linq;
using System.Text.Json;
using MiviDex.Common.AppState;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Database;
using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.JsonConverters;
using MiviDex.Common.Runtime;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.State.Event;
using MiviDex.GameLib.Pregame.State;
using MiviDex.GameLib.Pregame.Events;
using NordeTecIPC.LeagueBroadcast.Commands;
using Farsight.Auth;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.Webhooks;

public class WebhookDispatchService : FeatureGatedHostedService
{
    /// <summary>
    /// Serialized once per publish and shared by every target; Id is the per-event delivery id, and
    /// Sequence comes from the service-wide counter.
    /// </summary>
    internal sealed record WebhookEnvelope(
        string Id,
        string Event,
        int ApiVersion,
        string Timestamp,
        long Sequence,
        bool IsMock,
        object? Data);

    private WebhooksConfig config;
    private WebhookDeliveryService delivery;
    private IngameController ingameController;
    private ChampSelectState champSelectState;
    private GameDatabase gameDatabase;
    private readonly JsonSerializerOptions _serializationOptions;
    private readonly BroadcastRuntimeContext _runtimeContext;

    /// <summary>
    /// Guards _gameUpdateSubscription, which is replaced by game start and disposed by game end,
    /// revoke and Dispose, so a replace and a dispose cannot interleave.
    /// </summary>
    private readonly object _subscriptionLock = new();
    private IDisposable? _gameUpdateSubscription;
    /// <summary>
    /// Makes attach and detach idempotent; OnGameStarted re-reads it inside the subscription lock.
    /// </summary>
    private volatile bool _handlersAttached;
    /// <summary>
    /// Mock flag of the running game, set at game start; pause, resume and update events carry no
    /// flag of their own and reuse it.
    /// </summary>
    private bool _currentGameIsMock;
    /// <summary>
    /// Set at champion-select start and cleared at its end, so actions in between inherit it.
    /// </summary>
    private bool _champSelectIsMock;
    /// <summary>
    /// Incremented with Interlocked only when a publish has targets, so the first sent envelope
    /// gets 1.
    /// </summary>
    private long _sequence;

    public WebhookDispatchService(
        ILogger<WebhookDispatchService> logger,
        CredentialsConfig credentials,
        WebhooksConfig config,
        WebhookDeliveryService delivery,
        IngameController ingameController,
        ChampSelectState champSelectState,
        GameDatabase gameDatabase,
        IFeatureProvider featureProvider,
        BroadcastRuntimeContext? runtimeContext = null)
        : base(logger, credentials, Feature.Broadcast)
    {
        this.config = config;
        this.delivery = delivery;
        this.ingameController = ingameController;
        this.champSelectState = champSelectState;
        this.gameDatabase = gameDatabase;
        _serializationOptions = JsonSerializerOptionsFactory.Create(featureProvider);
        // Publish checks AllowsExternalEffects on this context at every call.
        _runtimeContext = runtimeContext ?? new BroadcastRuntimeContext();
    }

    protected override Task OnFeatureAvailableAsync(CancellationToken cancellationToken)
    {
        // A repeated availability notification returns here, so no handler is added twice, which
        // would publish every event twice.
        if (_handlersAttached)
        {
            return Task.CompletedTask;
        }

        _handlersAttached = true;

        ingameController.GameStarted += OnGameStarted;
        ingameController.GameEnded += OnGameEnded;
        ingameController.GamePaused += OnGamePaused;
        ingameController.GameResumed += OnGameResumed;
        champSelectState.Started += OnChampSelectStarted;
        champSelectState.Ended += OnChampSelectEnded;
        champSelectState.Action += OnChampSelectAction;
        gameDatabase.GameFinished += OnGameFinished;

        // If the feature arrives mid-game, the real start event has already fired, so a synthetic
        // start with flag false hooks the update stream and emits game.started.
        GameState currentState = ingameController.CurrentGameStatus.Value;
        bool alreadyInGame = currentState is GameState.CoreInGame or GameState.PostGameScoreboard;
        if (alreadyInGame)
        {
            OnGameStarted(this, new GameStartedEventArgs(false));
        }

        return Task.CompletedTask;
    }

    protected override Task OnFeatureRevokedAsync(CancellationToken cancellationToken)
    {
        if (!_handlersAttached)
        {
            return Task.CompletedTask;
        }

        _handlersAttached = false;

        ingameController.GameStarted -= OnGameStarted;
        ingameController.GameEnded -= OnGameEnded;
        ingameController.GamePaused -= OnGamePaused;
        ingameController.GameResumed -= OnGameResumed;
        champSelectState.Started -= OnChampSelectStarted;
        champSelectState.Ended -= OnChampSelectEnded;
        champSelectState.Action -= OnChampSelectAction;
        gameDatabase.GameFinished -= OnGameFinished;

        // OnGameStarted re-checks _handlersAttached under this same lock, so a start racing with
        // revoke cannot leave a live subscription behind.
        lock (_subscriptionLock)
        {
            _gameUpdateSubscription?.Dispose();
            _gameUpdateSubscription = null;
        }

        // Deliveries still queued from before the revoke are dropped.
        delivery.ClearQueues();
        return Task.CompletedTask;
    }

    private void OnGameStarted(object? sender, GameStartedEventArgs e)
    {
        try
        {
            lock (_subscriptionLock)
            {
                // The previous game's stream is dropped first, so a repeated start never leaves
                // two streams feeding OnGameUpdate.
                _gameUpdateSubscription?.Dispose();
                _gameUpdateSubscription = null;
                // Checked after disposing: if revoke ran between the event firing and here,
                // nothing new is subscribed.
                if (!_handlersAttached)
                {
                    return;
                }

                // Recorded before mock filtering, so pause and resume are also skipped for a
                // skipped mock game.
                _currentGameIsMock = e.IsMock;

                if (ShouldSkipMock(e.IsMock, config.SendMockEvents))
                {
                    return;
                }

                // Skip(1) discards the first element the stream yields after subscribing. If no
                // state is available, game.started is still published but no kills or objectives
                // follow.
                if (ingameController.TryGetState(out var stateSource))
                {
                    _gameUpdateSubscription = stateSource.GameUpdate
                        .Skip(1)
                        .Subscribe(OnGameUpdate);
                }
            }

            // Called outside the lock, so endpoint snapshotting and enqueueing never hold the
            // subscription lock.
            Publish(WebhookEventCatalog.GameStarted, new { }, e.IsMock);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "[Webhooks] Error handling game start");
        }
    }

    private void OnGameUpdate(GameLib.Ingame.State.IngameStateUpdateData data)
    {
        try
        {
            if (data.Events is null)
            {
                return;
            }

            // This one game time is stamped onto every kill and objective payload of the update;
            // the first-tower mapping does not take it.
            float gameTime = data.State.GameTime;

            if (data.Events.KillFeed is { } killEvents)
            {
                foreach (KillFeedEvent killEvent in killEvents)
                {
                    // Each kill becomes its own webhook, in feed order, with its own delivery id
                    // and sequence number.
                    var (eventName, payload) = WebhookEventMapper.MapKill(killEvent, gameTime);
                    Publish(eventName, payload, _currentGameIsMock);
                }
            }

            if (data.Events.Objective is { } objectiveEvents)
            {
                foreach (var objectiveEvent in objectiveEvents)
                {
                    var (eventName, payload) = WebhookEventMapper.MapObjective(objectiveEvent, gameTime);
                    Publish(eventName, payload, _currentGameIsMock);
                }
            }

            if (data.Events.FirstTower is { } firstTower)
            {
                var (eventName, payload) = WebhookEventMapper.MapFirstTower(firstTower);
                Publish(eventName, payload, _currentGameIsMock);
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "[Webhooks] Error handling game update events");
        }
    }

    private void OnGameEnded(object? sender, GameEndedEventArgs e)
    {
        try
        {
            lock (_subscriptionLock)
            {
                // The stream stops before the mock check, so mock games also stop feeding updates.
                _gameUpdateSubscription?.Dispose();
                _gameUpdateSubscription = null;
            }

            if (ShouldSkipMock(e.IsMock, config.SendMockEvents))
            {
                return;
            }

            var (eventName, payload) = WebhookEventMapper.MapGameEnded(e);
            Publish(eventName, payload, e.IsMock);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "[Webhooks] Error handling game end");
        }
    }

    private void OnGamePaused(object? sender, float gameTime)
    {
        try
        {
            if (ShouldSkipMock(_currentGameIsMock, config.SendMockEvents))
            {
                return;
            }

            var (eventName, payload) = WebhookEventMapper.MapGamePaused(gameTime);
            Publish(eventName, payload, _currentGameIsMock);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "[Webhooks] Error handling game pause");
        }
    }

    private void OnGameResumed(object? sender, float gameTime)
    {
        try
        {
            if (ShouldSkipMock(_currentGameIsMock, config.SendMockEvents))
            {
                return;
            }

            var (eventName, payload) = WebhookEventMapper.MapGameResumed(gameTime);
            Publish(eventName, payload, _currentGameIsMock);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "[Webhooks] Error handling game resume");
        }
    }

    private void OnGameFinished(object? sender, GameWithTeams game)
    {
        try
        {
            var (eventName, payload) = WebhookEventMapper.MapGameFinished(game);
            // Always published as non-mock, so SendMockEvents never filters it, whatever the
            // in-game flag was.
            Publish(eventName, payload, false);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "[Webhooks] Error handling game finished");
        }
    }

    private void OnChampSelectStarted(object? sender, ChampSelectStartedEventArgs e)
    {
        try
        {
            // Stored before filtering, so the actions and end of a skipped mock champion select
            // are skipped too.
            _champSelectIsMock = e.IsMock;

            if (ShouldSkipMock(e.IsMock, config.SendMockEvents))
            {
                return;
            }

            Publish(WebhookEventCatalog.ChampSelectStarted, new { }, e.IsMock);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "[Webhooks] Error handling champ select start");
        }
    }

    private void OnChampSelectAction(object? sender, PickBanActionEventArgs e)
    {
        try
        {
            if (ShouldSkipMock(_champSelectIsMock, config.SendMockEvents))
            {
                return;
            }

            var (eventName, payload) = WebhookEventMapper.MapChampSelectAction(e);
            Publish(eventName, payload, _champSelectIsMock);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "[Webhooks] Error handling champ select action");
        }
    }

    private void OnChampSelectEnded(object? sender, ChampSelectEndedEventArgs e)
    {
        try
        {
            // Mock if either the start or the end said so. For example, a mock start followed by
            // an end with IsMock false still counts as mock and is skipped when SendMockEvents is
            // off. The reset lets the next champion select start clean.
            bool isMock = e.IsMock || _champSelectIsMock;
            _champSelectIsMock = false;

            if (ShouldSkipMock(isMock, config.SendMockEvents))
            {
                return;
            }

            var (eventName, payload) = WebhookEventMapper.MapChampSelectEnded(e);
            Publish(eventName, payload, isMock);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "[Webhooks] Error handling champ select end");
        }
    }

    private void Publish(string eventName, object? data, bool isMock)
    {
        // When external side effects are disabled skip both envelope serialization
        // and fan-out so we do no work and cannot reach out.
        if (!_runtimeContext.AllowsExternalEffects)
        {
            return;
        }

        try
        {
            List<WebhookEndpointEntry> endpointsSnapshot;
            // The copy is taken under the config's lock, so endpoint edits during fan-out do not
            // affect this event.
            lock (config.SyncRoot)
            {
                endpointsSnapshot = config.Endpoints.ToList();
            }

            // One id, "whd_" plus 32 hex digits, shared by every target of this event and placed
            // in the envelope.
            string deliveryId = "whd_" + Guid.NewGuid().ToString("N");

            // Sequence is allocated only when there is at least one enabled target.
            // Avoids leaking monotonic IDs into the deliver-but-no-one-listens path
            // and keeps ordering meaningful for actual fan-out.
            if (!TrySerializeForTargets(endpointsSnapshot, eventName, () => BuildEnvelope(eventName, data, isMock, Interlocked.Increment(ref _sequence), deliveryId, _serializationOptions), out List<WebhookEndpointEntry> targets, out string? envelopeJson))
            {
                // Returns when no endpoint is enabled and subscribed; past this point envelopeJson
                // is non-null.
                return;
            }

            foreach (WebhookEndpointEntry endpoint in targets)
            {
                // Every target receives the same JSON string.
                delivery.Enqueue(endpoint, eventName, envelopeJson, deliveryId);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and not thrown back into the raising event source.
            Logger.LogError(ex, "[Webhooks] Failed to publish {Event}", eventName);
        }
    }

    /// <summary>
    /// Skips only when the event is mock and mock sending is off; non-mock events always pass.
    /// </summary>
    internal static bool ShouldSkipMock(bool isMock, bool sendMockEvents)
        => isMock && !sendMockEvents;

    /// <summary>
    /// An endpoint with an empty event list receives everything. One listing only
    /// "category:game-action" gets game.kill but not game.started.
    /// </summary>
    internal static List<WebhookEndpointEntry> SelectTargets(IEnumerable<WebhookEndpointEntry> endpoints, string eventName)
        => endpoints
            .Where(e => e.Enabled && WebhookEventCatalog.IsSubscribed(e.Events, eventName))
            .ToList();

    internal static bool TrySerializeForTargets(
        IEnumerable<WebhookEndpointEntry> endpoints,
        string eventName,
        Func<string> serializeEnvelope,
        out List<WebhookEndpointEntry> targets,
        out string? envelopeJson)
    {
        targets = SelectTargets(endpoints, eventName);
        if (targets.Count == 0)
        {
            envelopeJson = null;
            return false;
        }

        // Envelope is built once and shared across targets.
        envelopeJson = serializeEnvelope();
        return true;
    }

    internal static string BuildEnvelope(
        string eventName,
        object? data,
        bool isMock,
        long sequence,
        string deliveryId,
        JsonSerializerOptions options)
    {
        var envelope = new WebhookEnvelope(
            Id: deliveryId,
            Event: eventName,
            ApiVersion: 1,
            Timestamp: DateTime.UtcNow.ToString("O"),
            Sequence: sequence,
            IsMock: isMock,
            Data: data);

        // Uses the options built at construction from the feature provider.
        return JsonSerializer.Serialize(envelope, options);
    }

    public override void Dispose()
    {
        // Stops the live update stream before base disposal; the same lock as game start applies.
        lock (_subscriptionLock)
        {
            _gameUpdateSubscription?.Dispose();
            _gameUpdateSubscription = null;
        }
        base.Dispose();
    }
}
