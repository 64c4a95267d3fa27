/*
 * Pushes post-game updates to the web components connected over websockets. The constructor
 * subscribes to active-component, post-game-stats, style-set and style-variant events, plus the
 * mock controller's Enabled stream. Each handler wraps the event data in a message and passes it
 * to BroadcastAsync. Broadcasting checks the feature tier, serializes the message once to UTF-8
 * JSON, and starts one send per connection while holding the inherited connection lock. It then
 * waits for the sends after releasing the lock. Close removes every subscription before the base
 * shutdown runs.
 */
using System.Reactive.Linq;
using System.Text;
using System.Text.Json;
using MiviDex.Common.Database;
using MiviDex.Common.Http.WS;
using MiviDex.Common.JsonConverters;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Set;
using MiviDex.GameLib.PostGame;
using MiviDex.GameLib.PostGame.State;
using MiviDex.Web.Websocket.Messages.PostGame;
using MiviDex.Web.Websocket.Messages.Style;
using Farsight.Auth;

namespace MiviDex.Web.Websocket;

public class PostGameSocketServer : DefaultWebComponentSocketServer<PostGameSocketServer>
{
    private readonly StyleVariantManager _styleVariantManager;
    private readonly PostGameMockController _mockController;
    private readonly PostGameController _postGameController;
    private readonly GameDatabase _gameDb;
    private readonly IDisposable _mockEnabledSubscription;
    private readonly JsonSerializerOptions _serializationOptions;
    private readonly IFeatureProvider _featureProvider;

    public PostGameSocketServer(
        ILogger<PostGameSocketServer> logger,
        StyleVariantManager styleVariantManager,
        PostGameMockController mockController,
        PostGameController postGameController,
        GameDatabase gameDb,
        IFeatureProvider featureProvider
    )
        : base(logger)
    {
        // Every message this server sends is serialized with these feature-dependent options.
        _serializationOptions = JsonSerializerOptionsFactory.Create(featureProvider);
        _styleVariantManager = styleVariantManager;
        _mockController = mockController;
        _postGameController = postGameController;
        _gameDb = gameDb;
        _featureProvider = featureProvider;

        // Each of these subscriptions is removed again in Close. StyleSet.StyleSetUpdated is
        // static, so while this handler stays attached the static event keeps the instance
        // reachable.
        _postGameController.ActiveComponentChanged += OnActiveComponentChanged;
        _gameDb.PostGameStatsUpdated += OnPostGameStatsUpdated;
        StyleSet.StyleSetUpdated += StyleSet_StyleSetUpdated;
        _styleVariantManager.StyleVariantUpdated += OnStyleVariantUpdate;

        // DistinctUntilChanged lets only a change in the Enabled value produce a message. For
        // example, the stream true, true, false yields two broadcasts.
        _mockEnabledSubscription = _mockController
            .Enabled.DistinctUntilChanged()
            .Subscribe(async (enabled) =>
            {
                await BroadcastAsync(new PostGameMockingUpdateMessage(enabled));
            });
    }

    private void OnActiveComponentChanged(object? sender, ActiveComponentChangedEventArgs e)
    {
        // The event handler does not wait for the sends. Send failures are caught and logged
        // inside BroadcastAsync.
        _ = BroadcastAsync(new ActiveComponentChangedMessage(e));
    }

    private void OnPostGameStatsUpdated(object? sender, uint gameId)
    {
        BroadcastAsync(new PostGameStatsAvailableMessage(gameId));
    }

    private void OnStyleVariantUpdate(object? sender, StyleVariantUpdatedEventArgs e)
    {
        BroadcastAsync(new StyleVariantUpdateMessage(e));
    }

    private void StyleSet_StyleSetUpdated(object? sender, StyleSetUpdatedEventArgs e)
    {
        BroadcastAsync(new StyleSetUpdatedMessage(e));
    }

    public override void Close()
    {
        StyleSet.StyleSetUpdated -= StyleSet_StyleSetUpdated;
        _styleVariantManager.StyleVariantUpdated -= OnStyleVariantUpdate;
        _gameDb.PostGameStatsUpdated -= OnPostGameStatsUpdated;
        _postGameController.ActiveComponentChanged -= OnActiveComponentChanged;
        // Disposing the subscription stops further mocking-state broadcasts.
        _mockEnabledSubscription?.Dispose();

        base.Close();
    }

    private ArraySegment<byte> SerializeMessage(IWebsocketMessage message)
    {
        // The runtime type is passed so the concrete message's properties are written, not just
        // those declared on IWebsocketMessage.
        var json = JsonSerializer.Serialize(message, message.GetType(), _serializationOptions);
        var buffer = Encoding.UTF8.GetBytes(json);
        // The segment spans the whole buffer, and all connections receive this same segment.
        return new ArraySegment<byte>(buffer, 0, buffer.Length);
    }

    public void Broadcast(IWebsocketMessage message)
    {
        // Messages filtered out by tier return before any serialization work.
        if (!Utils.WebsocketMessageTierHelper.ShouldSendMessage(message, _featureProvider))
            return;

        var tasks = new List<Task>();
        var data = SerializeMessage(message);
        // Only starting the sends happens under the lock. Waiting happens after it is released, so
        // a slow client doesn't keep the connection set locked.
        using (var lockScope = _connectionsLock.EnterScope())
        {
            foreach (var (_, connection) in _connections)
            {
                tasks.Add(connection.SendData(data));
            }
        }

        try
        {
            // Blocks the caller until every send has finished. A failed send surfaces as an
            // exception that is logged here rather than rethrown.
            Task.WaitAll([.. tasks]);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "[{Type}] Error broadcasting message", typeof(PostGameSocketServer).Name);
        }
    }

    public async Task BroadcastAsync(IWebsocketMessage message)
    {
        if (!Utils.WebsocketMessageTierHelper.ShouldSendMessage(message, _featureProvider))
            return;

        var tasks = new List<Task>();
        var data = SerializeMessage(message);
        using (var lockScope = _connectionsLock.EnterScope())
        {
            foreach (var (_, connection) in _connections)
            {
                tasks.Add(connection.SendData(data));
            }
        }

        try
        {
            // Same flow as Broadcast, but awaited. WhenAll's failure is logged here, so callers
            // never see a send error.
            await Task.WhenAll([.. tasks]);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "[{Type}] Error broadcasting message", typeof(PostGameSocketServer).Name);
        }
    }
}
