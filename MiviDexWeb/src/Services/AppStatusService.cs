/*
 * Builds one application status message from several live sources: the in-game controller,
 * champion select state, mock flags, the post-game mock controller, the asset cache job and the
 * application lifecycle. Each source change, whether an observable emission, an event or a
 * lifecycle message, ends in PublishIfChanged. That method takes a fresh snapshot, serializes it
 * to JSON as a signature and raises SnapshotChanged only when the signature differs from the last
 * one published. Asset cache and lifecycle values are copied into fields when they change, and
 * every other input is read live at snapshot time. CreateSnapshot is static and uses only its
 * inputs, so it can build a message from any combination of values.
 */
using System.Reactive.Linq;
using System.Text.Json;
using MiviDex.Common.CommunityDragon.V2;
using MiviDex.Common.Data.AppState;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.PostGame.State;
using MiviDex.GameLib.Pregame.Events;
using MiviDex.GameLib.Pregame.State;
using MiviDex.Web.Websocket.Messages.UI;

namespace MiviDex.Web.Services;

public sealed class AppStatusService : IDisposable
{
    /// <summary>
    /// These public strings are the values that appear in the asset cache and lifecycle sections of
    /// the message.
    /// </summary>
    public const string AssetIdle = "idle";
    public const string AssetVerifying = "verifying";
    public const string AssetDownloading = "downloading";
    public const string AssetFailed = "failed";
    public const string LifecycleReady = "ready";
    public const string LifecycleStarting = "starting";
    public const string LifecycleBackingUp = "backingUp";

    /// <summary>
    /// These private strings are the state and source values used for each phase section.
    /// </summary>
    private const string StateInactive = "inactive";
    private const string StateActive = "active";
    private const string StateError = "error";
    private const string SourceNone = "none";
    private const string SourceLive = "live";
    private const string SourceMock = "mock";
    private const string BackingUpMessage = "appstatus.backing-up";

    private readonly IngameController _ingameController;
    private readonly ChampSelectState _champSelectState;
    private readonly AppStateContext _appContext;
    private readonly CommunityDragonManagerV2 _cDragonManager;
    private readonly PostGameMockController _postGameMockController;
    private readonly IDisposable _gameStatusSubscription;
    private readonly IDisposable _gameFailureSubscription;
    private readonly IDisposable _postGameMockSubscription;
    private readonly IDisposable _champSelectMockSubscription;
    private readonly IDisposable _ingameMockSubscription;
    /// <summary>
    /// _stateLock guards _assetCache, _lifecycle and _lastSignature. _publishLock makes each
    /// publish run whole, so computing, comparing and raising a snapshot never overlaps with
    /// another publish. Both locks are always taken in that order: publish first, then state.
    /// </summary>
    private readonly Lock _stateLock = new();
    private readonly Lock _publishLock = new();
    private bool _disposed;
    private AppStatusAssetCacheSnapshot _assetCache = new();
    private AppStatusLifecycleSnapshot _lifecycle = new();
    /// <summary>
    /// This starts empty, and a serialized message is never empty, so the first publish always
    /// raises the event.
    /// </summary>
    private string _lastSignature = string.Empty;

    /// <summary>
    /// The handler runs on whichever thread caused the change, while the publish lock is held.
    /// </summary>
    public event Action<AppStatusMessage>? SnapshotChanged;

    public AppStatusService(
        IngameController ingameController,
        ChampSelectState champSelectState,
        AppStateContext appContext,
        CommunityDragonManagerV2 cDragonManager,
        PostGameMockController postGameMockController)
    {
        _ingameController = ingameController;
        _champSelectState = champSelectState;
        _appContext = appContext;
        _cDragonManager = cDragonManager;
        _postGameMockController = postGameMockController;

        // DistinctUntilChanged drops repeated game states. The failure and mock streams are not
        // filtered here, but the signature check still suppresses publishes that change nothing.
        _gameStatusSubscription = ingameController.CurrentGameStatus
            .DistinctUntilChanged()
            .Subscribe(_ => PublishIfChanged());

        _gameFailureSubscription = ingameController.CurrentGameFailure
            .Subscribe(_ => PublishIfChanged());

        _postGameMockSubscription = postGameMockController.Enabled
            .DistinctUntilChanged()
            .Subscribe(_ => PublishIfChanged());

        _champSelectMockSubscription = appContext.MockingChampionSelect
            .Subscribe(_ => PublishIfChanged());

        _ingameMockSubscription = appContext.MockingIngame
            .Subscribe(_ => PublishIfChanged());

        _champSelectState.Started += OnChampionSelectChanged;
        _champSelectState.Ended += OnChampionSelectEnded;
        _cDragonManager.JobSnapshotChanged += OnCacheJobChanged;
        // Seeds the asset cache from the current job, because the event reports only later
        // changes. This call already publishes, so the publish that follows is skipped by the
        // signature check unless something else changed in between.
        OnCacheJobChanged(this, _cDragonManager.GetJobSnapshot());
        PublishIfChanged();
    }

    /// <summary>
    /// The cached asset and lifecycle fields are read under the state lock, so both come from the
    /// same moment. Mock flags, champion select and game values come straight from their owners.
    /// </summary>
    public AppStatusMessage GetSnapshot()
    {
        lock (_stateLock)
        {
            return CreateSnapshot(new AppStatusSnapshotInputs
            {
                IsChampionSelectMocking = _appContext.IsMockingChampionSelect(),
                IsChampionSelectLive = _champSelectState.Current is not null,
                IsIngameMocking = _appContext.IsMockingIngame(),
                IsPostgameMocking = _postGameMockController.Enabled.Value,
                GameState = _ingameController.CurrentGameStatus.Value,
                IngameFailure = _ingameController.CurrentGameFailure.Value,
                AssetCache = _assetCache,
                Lifecycle = _lifecycle
            });
        }
    }

    /// <summary>
    /// Postgame can only be active through mocking, and Replay is always inactive.
    /// </summary>
    public static AppStatusMessage CreateSnapshot(AppStatusSnapshotInputs inputs)
    {
        var snapshot = new AppStatusMessage
        {
            Pregame = CreatePregamePhase(inputs),
            Ingame = CreateIngamePhase(inputs),
            Postgame = inputs.IsPostgameMocking
                ? new AppStatusPhaseSnapshot { State = StateActive, Source = SourceMock }
                : new AppStatusPhaseSnapshot { State = StateInactive, Source = SourceNone },
            Replay = new AppStatusPhaseSnapshot { State = StateInactive, Source = SourceNone },
            AssetCache = inputs.AssetCache,
            Lifecycle = inputs.Lifecycle
        };

        return snapshot;
    }

    /// <summary>
    /// Stores both the message key and the state derived from it, then publishes. For example, a
    /// message ending in ".start" gives "starting".
    /// </summary>
    public void ObserveApplicationLifetime(string message)
    {
        lock (_stateLock)
        {
            _lifecycle = new AppStatusLifecycleSnapshot
            {
                State = GetLifecycleState(message),
                Message = message
            };
        }

        PublishIfChanged();
    }

    /// <summary>
    /// A mocked champion select takes priority over a live one.
    /// </summary>
    private static AppStatusPhaseSnapshot CreatePregamePhase(AppStatusSnapshotInputs inputs)
    {
        if (inputs.IsChampionSelectMocking)
            return new AppStatusPhaseSnapshot { State = StateActive, Source = SourceMock };
        if (inputs.IsChampionSelectLive)
            return new AppStatusPhaseSnapshot { State = StateActive, Source = SourceLive };
        return new AppStatusPhaseSnapshot { State = StateInactive, Source = SourceNone };
    }

    /// <summary>
    /// Checks run in priority order: mock first, then a live game state, then a recorded failure,
    /// then inactive. GameState is copied into every result.
    /// </summary>
    private static AppStatusPhaseSnapshot CreateIngamePhase(AppStatusSnapshotInputs inputs)
    {
        if (inputs.IsIngameMocking || inputs.GameState == GameState.Mock)
        {
            return new AppStatusPhaseSnapshot
            {
                State = StateActive,
                Source = SourceMock,
                GameState = inputs.GameState
            };
        }

        var liveState = inputs.GameState is GameState.Matched
            or GameState.ChampSelect
            or GameState.Ingame
            or GameState.PostGame;
        if (liveState)
        {
            return new AppStatusPhaseSnapshot
            {
                State = StateActive,
                Source = SourceLive,
                GameState = inputs.GameState
            };
        }

        // A failure is reported only when no mock or live state applies, so an active game hides a
        // failure left over from before.
        if (inputs.IngameFailure is { } failure)
        {
            return new AppStatusPhaseSnapshot
            {
                State = StateError,
                Source = SourceNone,
                GameState = inputs.GameState,
                Error = new AppStatusPhaseErrorSnapshot
                {
                    Kind = ToCamelCase(failure.Kind.ToString()),
                    Detail = failure.Detail,
                    OccurredAt = failure.OccurredAt.ToUnixTimeMilliseconds()
                }
            };
        }

        return new AppStatusPhaseSnapshot
        {
            State = StateInactive,
            Source = SourceNone,
            GameState = inputs.GameState
        };
    }

    /// <summary>
    /// Lowers only the first character, so "NotRunning" becomes "notRunning". Null and empty
    /// strings are returned unchanged.
    /// </summary>
    private static string ToCamelCase(string value)
    {
        return string.IsNullOrEmpty(value) ? value : char.ToLowerInvariant(value[0]) + value[1..];
    }

    /// <summary>
    /// Any key that is not the backing-up key or a starting key maps to ready, including keys
    /// nobody knows about.
    /// </summary>
    private static string GetLifecycleState(string message)
    {
        if (string.Equals(message, BackingUpMessage, StringComparison.Ordinal))
            return LifecycleBackingUp;
        if (message.EndsWith(".start", StringComparison.Ordinal) ||
            string.Equals(message, "appstatus.resources.progress", StringComparison.Ordinal))
            return LifecycleStarting;
        return LifecycleReady;
    }

    /// <summary>
    /// Failed wins even when the job is still marked active. An active job in the
    /// DownloadingObjects phase reports downloading, and every other active phase reports
    /// verifying.
    /// </summary>
    private static string GetAssetState(CacheJobSnapshot snapshot)
    {
        if (snapshot.State == CacheJobState.Failed)
            return AssetFailed;
        if (!snapshot.IsActive)
            return AssetIdle;
        return snapshot.Phase == CacheJobPhase.DownloadingObjects
            ? AssetDownloading
            : AssetVerifying;
    }

    private void OnChampionSelectChanged(object? sender, ChampSelectStartedEventArgs e)
    {
        PublishIfChanged();
    }

    private void OnChampionSelectEnded(object? sender, ChampSelectEndedEventArgs e)
    {
        PublishIfChanged();
    }

    private void OnCacheJobChanged(object? sender, CacheJobSnapshot snapshot)
    {
        lock (_stateLock)
        {
            // Operation shows the phase name, or the job state name when the phase is None.
            _assetCache = new AppStatusAssetCacheSnapshot
            {
                State = GetAssetState(snapshot),
                Operation = snapshot.Phase == CacheJobPhase.None
                    ? snapshot.State.ToString()
                    : snapshot.Phase.ToString(),
                Version = snapshot.Version,
                ErrorMessage = snapshot.ErrorDetail
            };
        }

        PublishIfChanged();
    }

    /// <summary>
    /// _disposed is checked without taking a lock. A publish that is already past this check still
    /// finishes.
    /// </summary>
    private void PublishIfChanged()
    {
        if (_disposed)
            return;

        lock (_publishLock)
        {
            var snapshot = GetSnapshot();
            // Serializing to JSON lets two snapshots be compared by their values without the
            // message types defining equality.
            var signature = JsonSerializer.Serialize(snapshot);

            lock (_stateLock)
            {
                if (signature == _lastSignature)
                    return;
                _lastSignature = signature;
            }

            // The handlers run after the state lock is released, so they do not hold it while they run.
            SnapshotChanged?.Invoke(snapshot);
        }
    }

    /// <summary>
    /// _disposed is set before unsubscribing, so callbacks that arrive during teardown return
    /// early.
    /// </summary>
    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;
        _gameStatusSubscription.Dispose();
        _gameFailureSubscription.Dispose();
        _postGameMockSubscription.Dispose();
        _champSelectMockSubscription.Dispose();
        _ingameMockSubscription.Dispose();
        _champSelectState.Started -= OnChampionSelectChanged;
        _champSelectState.Ended -= OnChampionSelectEnded;
        _cDragonManager.JobSnapshotChanged -= OnCacheJobChanged;
    }
}
