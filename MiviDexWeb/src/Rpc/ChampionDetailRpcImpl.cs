/*
 * Exposes the champion-detail overlay to RPC clients. Queries return a DTO built from the
 * serialization manager's snapshot, or a roster built from the live game state. Commands forward
 * auto, manual or hidden selections to the manager along with the current game time. The manager's
 * ChampionDetailStateChanged event feeds OnStateChanged, which copies each snapshot to every
 * subscriber's bounded channel in a shared concurrent dictionary; each subscriber's enumeration
 * removes its own entry when it ends. Every public RPC member first checks the GameInfo feature
 * and returns an empty result or does nothing when access is missing or no manager or controller
 * was injected.
 */
using System.Collections.Concurrent;
using System.Threading.Channels;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.GameLib.Ingame.State.Serialization.ChampionDetail;
using MiviDex.Rpc;
using NordeTecIPC.LeagueBroadcast.Commands;
using Farsight.Auth;
using Microsoft.Extensions.Logging;


namespace MiviDex.Web.Rpc;

public sealed class ChampionDetailRpcImpl : IChampionDetailRpc, IDisposable
{
    private readonly IngameSerializationManager _serializationManager;
    private readonly IngameController _gameController;
    private readonly IFeatureProvider _featureProvider;
    private readonly ILogger<ChampionDetailRpcImpl> _logger;
    /// <summary>
    /// Keyed by a fresh Guid per subscription. Entries are added in SubscribeState, written to by
    /// OnStateChanged and removed in ChannelToAsyncEnumerable's finally block.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, Channel<ChampionDetailStateDto>> _subscribers = new();

    public ChampionDetailRpcImpl(
        IEnumerable<IngameSerializationManager> serializationManagers,
        IEnumerable<IngameController> gameControllers,
        IFeatureProvider featureProvider,
        ILogger<ChampionDetailRpcImpl> logger)
    {
        // Only the first registered instance is used. With none registered the field is null
        // despite the null-forgiving operator, which is why each member checks it before use.
        _serializationManager = serializationManagers.FirstOrDefault()!;
        _gameController = gameControllers.FirstOrDefault()!;
        _featureProvider = featureProvider;
        _logger = logger;

        // While subscribed, the manager's event keeps a reference to this instance until Dispose
        // unhooks the handler.
        if (_serializationManager != null)
            _serializationManager.ChampionDetailStateChanged += OnStateChanged;
    }

    private bool HasAccess() => _featureProvider.HasFeature(Feature.GameInfo);

    public Task<ChampionDetailStateDto> GetState()
    {
        if (!HasAccess() || _serializationManager == null)
            return Task.FromResult(new ChampionDetailStateDto());
        return Task.FromResult(ToDto(_serializationManager.GetChampionDetailStateSnapshot()));
    }

    public Task<ChampionDetailRosterDto> GetRoster()
    {
        var dto = new ChampionDetailRosterDto();

        if (!HasAccess() || _gameController == null)
            return Task.FromResult(dto);

        if (!_gameController.TryGetState(out var state) || state is not IngameState ingameState)
            return Task.FromResult(dto);

        var gameInfo = ingameState.CurrentGameInfo?.Value;
        if (gameInfo?.Heroes == null || gameInfo.Heroes.Count == 0)
            return Task.FromResult(dto);

        // Ordered by position in OrderedHeroNames; unknown names sort last, then by HeroIndex.
        var orderedNames = ingameState.OrderedHeroNames;

        dto.Players = gameInfo.Heroes
            .OrderBy(hero =>
            {
                // Example: with orderedNames [A, B] and heroes C (index 3), B (index 1) and D
                // (index 0), B sorts first at position 1. C and D both get int.MaxValue, so ThenBy
                // places D before C by HeroIndex.
                var idx = orderedNames.IndexOf(hero.Info.Name);
                return idx >= 0 ? idx : int.MaxValue;
            })
            .ThenBy(hero => hero.HeroIndex)
            .Select(hero =>
            {
                // The lookup may return null for an unknown champion or version, in which case
                // both name fields fall back to empty strings.
                var champion = Common.Data.ChampionDataCache.GetChampionData(
                    ingameState.MajorMinorGameVersion, hero.Common.Identifier);
                return new ChampionDetailRosterEntryDto
                {
                    PlayerIndex = (int)hero.HeroIndex,
                    Team = hero.Info.Team,
                    DisplayName = ingameState.ResolvePlayerDisplayName(hero.Info.Name, (short)hero.Info.Team),
                    ChampionName = champion?.Name ?? "",
                    ChampionAlias = champion?.Alias ?? ""
                };
            })
            .ToList();

        return Task.FromResult(dto);
    }

    public Task SetAuto()
    {
        if (!HasAccess() || _serializationManager == null || _gameController == null)
            return Task.CompletedTask;
        _serializationManager.ShowChampionDetailAuto(GetGameTime(_gameController));
        return Task.CompletedTask;
    }

    public Task SetManual(int playerIndex)
    {
        if (!HasAccess() || _serializationManager == null || _gameController == null)
            return Task.CompletedTask;
        // -1 clears the manual selection and 0 to 9 selects a player. Any other value is a bad
        // request, and this is checked before GetGameTime, so invalid input is rejected even when
        // no game is running.
        if (playerIndex < -1 || playerIndex > 9)
            throw RpcException.BadRequest("playerIndex must be between 0 and 9, or -1 to clear the selection.");
        var gameTime = GetGameTime(_gameController);
        if (playerIndex < 0)
            _serializationManager.ClearChampionDetailManual(gameTime);
        else
            _serializationManager.ShowChampionDetailManual(playerIndex, gameTime);
        return Task.CompletedTask;
    }

    public Task SetHidden()
    {
        if (!HasAccess() || _serializationManager == null || _gameController == null)
            return Task.CompletedTask;
        _serializationManager.HideChampionDetail(GetGameTime(_gameController));
        return Task.CompletedTask;
    }

    public RpcSubscription<ChampionDetailStateDto> SubscribeState()
    {
        if (!HasAccess() || _serializationManager == null)
            return RpcSubscription<ChampionDetailStateDto>.Create("championDetail.events", () => HiddenStateOnce());

        var subId = Guid.NewGuid();
        // Capacity 64 with DropOldest means a slow reader loses its oldest pending states instead
        // of blocking the event handler that writes to every channel.
        var channel = Channel.CreateBounded<ChampionDetailStateDto>(new BoundedChannelOptions(64)
        {
            FullMode = BoundedChannelFullMode.DropOldest
        });
        _subscribers[subId] = channel;

        // Send current state immediately.
        channel.Writer.TryWrite(ToDto(_serializationManager.GetChampionDetailStateSnapshot()));

        _logger.LogDebug("ChampionDetail RPC subscriber {SubId} connected", subId);
        return RpcSubscription<ChampionDetailStateDto>.Create("championDetail.events", () => ChannelToAsyncEnumerable(channel, subId));
    }

    private void OnStateChanged(ChampionDetailStateSnapshot snapshot)
    {
        var dto = ToDto(snapshot);
        foreach (var kvp in _subscribers)
        {
            if (!kvp.Value.Writer.TryWrite(dto))
                _logger.LogWarning("Failed to write champion-detail state to subscriber {SubId}", kvp.Key);
        }
    }

    /// <summary>
    /// Given to callers without access or without a manager: yields a single default DTO and ends,
    /// or yields nothing if cancellation was already requested.
    /// </summary>
    private static async IAsyncEnumerable<ChampionDetailStateDto> HiddenStateOnce(
        [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken ct = default)
    {
        await Task.CompletedTask;
        if (ct.IsCancellationRequested)
            yield break;
        yield return new ChampionDetailStateDto();
    }

    private async IAsyncEnumerable<ChampionDetailStateDto> ChannelToAsyncEnumerable(
        Channel<ChampionDetailStateDto> channel,
        Guid subId,
        [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken ct = default)
    {
        // The finally runs when the consumer stops enumerating or the token is cancelled. It
        // removes the channel so OnStateChanged stops writing to it.
        try
        {
            await foreach (var state in channel.Reader.ReadAllAsync(ct))
                yield return state;
        }
        finally
        {
            _subscribers.TryRemove(subId, out _);
            _logger.LogDebug("ChampionDetail RPC subscriber {SubId} disconnected", subId);
        }
    }

    /// <summary>
    /// Throws a bad request when the controller holds no IngameState. Otherwise it returns the game
    /// time, or 0 when the game info or its value is null.
    /// </summary>
    private static float GetGameTime(IngameController gameController)
    {
        if (!gameController.TryGetState(out var state) || state is not IngameState)
            throw RpcException.BadRequest("Game not running.");
        return state.CurrentGameInfo?.Value?.GameTime ?? 0f;
    }

    /// <summary>
    /// A null manual or resolved index maps to -1 and a null rule maps to "", matching the -1
    /// convention SetManual uses for clearing.
    /// </summary>
    private static ChampionDetailStateDto ToDto(ChampionDetailStateSnapshot snapshot) => new()
    {
        Mode = snapshot.Mode.ToString(),
        ManualPlayerIndex = snapshot.ManualPlayerIndex ?? -1,
        ResolvedPlayerIndex = snapshot.ResolvedPlayerIndex ?? -1,
        ActiveRule = snapshot.ActiveRule ?? "",
        OverlayVisible = snapshot.OverlayVisible,
        RosterVersion = snapshot.RosterVersion
    };

    public void Dispose()
    {
        if (_serializationManager != null)
            _serializationManager.ChampionDetailStateChanged -= OnStateChanged;
    }
}
