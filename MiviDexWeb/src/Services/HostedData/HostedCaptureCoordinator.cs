using System.Collections.Concurrent;
using MiviDex.Common.Config;
using MiviDex.Common.Database;
using MiviDex.Common.Runtime;
using MiviDex.Common.Database.Model.Game;
using MiviDex.Common.Database.Model.PostGame;
using MiviDex.Common.Database.Model.Team;
using MiviDex.Rpc.Contracts;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.HostedData;

/// <summary>
/// Host-side seam between the sim strategies / the focused-match hotkey and
/// the app server: implements <see cref="IHostedCaptureGateway"/>, applies
/// the FOCUS gate, acquires/heartbeats the SCOPED capture lease (one per
/// focused match when the main host runs several concurrently), and
/// durably ships capture mutations (replay buffer flush) through the
/// per-machine outbox.
/// </summary>
public sealed class HostedCaptureCoordinator : IHostedCaptureGateway, IHostedService, IDisposable
{
    /// <summary>
    /// At the comment's high-rate figure, 20,000 records over 72 minutes is about 4.6 records per
    /// second.
    /// </summary>
    const int MaxRecords = 20_000; // ~72 min of high-rate gameplay
    /// <summary>
    /// This is the attempt count the drain planner uses to classify a record as terminal. Counts
    /// are kept per record in _attempts and reset on a workspace switch.
    /// </summary>
    const int MaxTerminalAttempts = 5;
    /// <summary>
    /// An 8-second heartbeat interval leaves a margin before the server TTL. Held also re-acquires
    /// within 5 seconds of expiry.
    /// </summary>
    static readonly TimeSpan HeartbeatInterval = TimeSpan.FromSeconds(8);
    static readonly TimeSpan BackstopInterval = TimeSpan.FromSeconds(5);
    // How long a lease probe answer stays cached per scope, so repeated
    // UI probes do not hammer the app server.
    static readonly TimeSpan ProbeCacheTtl = TimeSpan.FromSeconds(2.5);

    // Ownership is PER SCOPE (`match:{matchId}`): the main host may run
    // several concurrent matches, and exactly one machine focuses
    // each, so distinct focused matches capture in parallel from the
    // server's point of view. The capture HOLDER is the machine that
    // holds up to one lease per focused match, keyed by scope.
    sealed class ScopeLease
    {
        public ScopeLease(long epoch, long expiresTicks)
        {
            Epoch = epoch;
            ExpiresTicks = expiresTicks;
        }

        public long Epoch { get; }
        public long ExpiresTicks { get; set; }
    }

    readonly IServiceProvider _serviceProvider;
    readonly ILogger<HostedCaptureCoordinator> _logger;
    readonly BroadcastRuntimeContext _runtimeContext;
    HostedWorkspaceClient? _clientBacking;
    GameDatabase? _gameDb;
    HostedWorkspaceMirror? _mirrorBacking;

    // Lazily resolve to break the singleton construction cycle: the
    // client and the database resolve this coordinator while they are
    // still being constructed.
    HostedWorkspaceClient _client => _clientBacking ??= _serviceProvider.GetRequiredService<HostedWorkspaceClient>();
    GameDatabase GameDb => _gameDb ??= _serviceProvider.GetRequiredService<GameDatabase>();
    HostedWorkspaceMirror Mirror => _mirrorBacking ??= _serviceProvider.GetRequiredService<HostedWorkspaceMirror>();
    HostedModeConfig? ModeConfig => _serviceProvider.GetService<HostedModeConfig>();

    readonly string _holderId = $"cap-{Guid.NewGuid():N}";
    readonly object _stateGate = new();
    string? _workspaceId;
    readonly Dictionary<string, ScopeLease> _scopeLeases = new();
    readonly Dictionary<string, SemaphoreSlim> _scopeLeaseLocks = new();
    CaptureOutbox? _outbox;
    readonly SemaphoreSlim _drainLock = new(1, 1);
    readonly ConcurrentDictionary<string, int> _attempts = new();
    Timer? _heartbeatTimer;
    Timer? _backstopTimer;
    volatile bool _disposed;

    // Cancellation seam (lobby fingerprint gate): while held, routed
    // capture mutations are dropped (never queued) and logged. The flag
    // is set by the lobby fingerprint evaluation when the observed
    // lobby's players are disjoint from the focused match's rosters, so
    // pre-fingerprint records are never shipped.
    readonly object _holdGate = new();
    bool _captureHold;
    bool _fingerprintOverride;

    readonly Dictionary<string, (HostedLeaseDto? Dto, long CachedAtTicks)> _probeCache = new();
    bool _focusChangeHooked;

    public HostedCaptureCoordinator(
        IServiceProvider serviceProvider,
        ILogger<HostedCaptureCoordinator> logger,
        BroadcastRuntimeContext? runtimeContext = null)
    {
        _serviceProvider = serviceProvider;
        _logger = logger;
        _runtimeContext = runtimeContext ?? new BroadcastRuntimeContext();
    }

    public bool IsHostedCaptureActive
    {
        get
        {
            lock (_stateGate)
            {
                // Capture is active only when external effects are allowed and a workspace is set.
                return _runtimeContext.AllowsExternalEffects && _workspaceId is not null;
            }
        }
    }

    public uint? FocusedMatchId => IsHostedCaptureActive ? Mirror.FocusedMatchId : null;

    /// <inheritdoc />
    public bool CaptureHold
    {
        get
        {
            lock (_holdGate) return _captureHold;
        }
    }
    public event Action<uint?>? FocusedMatchChanged;

    public Task SetFocusedMatchAsync(uint? matchId)
    {
        // The config is updated before the mirror. The mirror's change event then reaches
        // OnMirrorFocusedMatchChanged, which clears the gate again.
        ModeConfig?.SetFocusedMatch(matchId);
        lock (_holdGate)
        {
            // Changing focus clears both the hold and any confirm-anyway override, so the new
            // match is gated from scratch.
            _captureHold = false;
            _fingerprintOverride = false;
        }
        Mirror.SetFocusedMatch(matchId);
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task ConfirmCaptureAnywayAsync()
    {
        lock (_holdGate)
        {
            _fingerprintOverride = true;
            _captureHold = false;
        }
        _logger.LogInformation("[HostedCapture] Operator confirmed capture despite the lobby mismatch; resuming routing");
        // Records queued before the hold, or during it by paths that bypass the gate, drain at
        // once instead of waiting for the backstop.
        _ = DrainAsync();
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public void EvaluateLobbyFingerprint(IReadOnlyCollection<ObservedLobbyPlayer> observed)
    {
        if (!IsHostedCaptureActive)
        {
            return;
        }
        try
        {
            lock (_holdGate)
            {
                // After an operator confirm, every evaluation clears the hold until focus or the
                // workspace changes.
                if (_fingerprintOverride)
                {
                    _captureHold = false;
                    return;
                }
            }
            // With no focused match there is no roster to compare against, so capture is never
            // held.
            if (Mirror.FocusedMatchId is not { } matchId)
            {
                SetHold(false);
                return;
            }
            var (expectedUuids, expectedNames) = Mirror.GetMatchRosterIdentities(matchId);
            var hold = LobbyFingerprint.ShouldHold(observed, expectedUuids, expectedNames);
            bool wasHeld;
            lock (_holdGate)
            {
                wasHeld = _captureHold;
                _captureHold = hold;
            }
            // The state is logged only on transitions, so a repeated verdict every scan does not
            // flood the log.
            if (hold && !wasHeld)
            {
                _logger.LogWarning(
                    "[HostedCapture] Observed lobby ({Observed} players) does not match focused match {Match}'s rosters — HOLDING capture until the operator confirms",
                    observed.Count, matchId);
            }
            else if (!hold && wasHeld)
            {
                _logger.LogInformation("[HostedCapture] Observed lobby now matches focused match {Match}; resuming capture", matchId);
            }
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "[HostedCapture] Lobby fingerprint evaluation failed; proceeding (fail-open)");
            SetHold(false);
        }
    }

    void SetHold(bool held)
    {
        lock (_holdGate) _captureHold = held;
    }

    public async Task<HostedCaptureLeaseStatus> GetCaptureStatusAsync()
    {
        if (!_runtimeContext.AllowsExternalEffects)
        {
            return HostedCaptureLeaseStatus.NotHosted;
        }
        string? workspaceId;
        lock (_stateGate)
        {
            workspaceId = _workspaceId;
        }
        if (workspaceId is null)
        {
            return HostedCaptureLeaseStatus.NotHosted;
        }
        if (Mirror.FocusedMatchId is not { } matchId)
        {
            return new HostedCaptureLeaseStatus(true, false, false, "", 0);
        }

        var scope = ScopeForMatch(matchId);
        var nowTicks = DateTime.UtcNow.Ticks;

        // An active holder of the focused match's scope lease means
        // another machine owns this match's capture right now. When
        // THIS machine is the holder, the lease answer wins; otherwise
        // a live foreign lease on the focused scope is what 'Busy'
        // means.
        lock (_stateGate)
        {
            // A fresh local lease on the focused scope answers without a probe. An expired entry
            // falls through to the server.
            if (_scopeLeases.TryGetValue(scope, out var ownScope)
                && ownScope.Epoch > 0 && ownScope.ExpiresTicks > nowTicks)
            {
                return new HostedCaptureLeaseStatus(true, true, true, "", ownScope.ExpiresTicks);
            }
        }

        var probe = await ProbeLeaseAsync(workspaceId, scope).ConfigureAwait(false);
        if (probe is null)
        {
            // An unreachable or failed probe reports "not held" rather than Busy.
            return new HostedCaptureLeaseStatus(true, false, false, "", 0);
        }

        // A holder only counts while its expiry is in the future. A past-expiry answer reads as
        // free.
        var held = !string.IsNullOrEmpty(probe.HolderId) && probe.ExpiresAtTicks > nowTicks;
        var isSelf = held && probe.HolderId == _holderId;
        return new HostedCaptureLeaseStatus(
            true,
            held,
            isSelf,
            held && !isSelf ? probe.HolderUserId : "",
            held ? probe.ExpiresAtTicks : 0);
    }

    /// <summary>
    /// Per-match ownership probe (UI badge): a capture_lease_heartbeat
    /// with epoch=0 is a read-only probe — it answers the CURRENT scope
    /// holder without acquiring or mutating anything. Matches held by
    /// another machine come back as Busy; probe answers are cached for
    /// ProbeCacheTtl so the role server does not hammer the app server.
    /// </summary>
    public async Task<IReadOnlyDictionary<uint, HostedMatchCaptureFlag>> ProbeMatchCaptureAsync(IReadOnlyList<uint> matchIds)
    {
        var result = new Dictionary<uint, HostedMatchCaptureFlag>();
        string? workspaceId;
        lock (_stateGate)
        {
            workspaceId = _workspaceId;
        }
        // An empty result means no flags: not hosted, nothing asked, or not connected.
        if (workspaceId is null || matchIds.Count == 0 || !Connected)
        {
            return result;
        }

        var nowTicks = DateTime.UtcNow.Ticks;
        foreach (var matchId in matchIds)
        {
            var scope = ScopeForMatch(matchId);
            lock (_stateGate)
            {
                if (_scopeLeases.TryGetValue(scope, out var own)
                    && own.Epoch > 0 && own.ExpiresTicks > nowTicks)
                {
                    // Matches this machine leases are left out of the result, so only foreign
                    // holders produce a flag.
                    continue; // our own match — no flag
                }
            }
            var probe = await ProbeLeaseAsync(workspaceId, scope).ConfigureAwait(false);
            if (probe is null)
            {
                continue;
            }
            var held = !string.IsNullOrEmpty(probe.HolderId) && probe.ExpiresAtTicks > nowTicks;
            if (held && probe.HolderId != _holderId)
            {
                result[matchId] = new HostedMatchCaptureFlag(true, probe.HolderUserId ?? "");
            }
        }

        return result;
    }

    async Task<HostedLeaseDto?> ProbeLeaseAsync(string workspaceId, string scope)
    {
        if (!Connected)
        {
            return null;
        }

        lock (_stateGate)
        {
            // A cached answer is reused for up to 2.5 seconds. Failed probes are not cached, so
            // the next call retries.
            if (_probeCache.TryGetValue(scope, out var cached)
                && DateTime.UtcNow.Ticks - cached.CachedAtTicks < ProbeCacheTtl.Ticks)
            {
                return cached.Dto;
            }
        }

        // epoch 0 = probe: the server answers the scope's current holder
        // without acquiring, bumping, or mutating anything.
        try
        {
            var probe = await _client.HeartbeatCaptureLeaseAsync(new HostedLeaseHeartbeatDto
            {
                WorkspaceId = workspaceId,
                HolderId = _holderId,
                Epoch = 0,
                Scope = scope
            }).ConfigureAwait(false);
            lock (_stateGate)
            {
                // The answer is cached even when it is null.
                _probeCache[scope] = (probe, DateTime.UtcNow.Ticks);
            }
            return probe;
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "[HostedCapture] Lease probe failed for scope {Scope}", scope);
            return null;
        }
    }

    // ---- lifecycle ----

    public Task StartAsync(CancellationToken cancellationToken)
    {
        _client.ActiveWorkspaceChanged += OnActiveWorkspaceChanged;
        // The focus hook is guarded so that a repeated start does not subscribe twice. The
        // workspace hook is not guarded.
        if (!_focusChangeHooked)
        {
            Mirror.FocusedMatchChanged += OnMirrorFocusedMatchChanged;
            _focusChangeHooked = true;
        }
        // The gateway was resolved (and the focus restored) before this
        // hook existed, so the workspace-change event it missed is
        // replayed here. Without this the outbox — and every lease
        // heartbeat/probe — would never be initialised when a workspace
        // is already active at launch.
        _heartbeatTimer = new Timer(static o => _ = ((HostedCaptureCoordinator)o!).HeartbeatTickAsync(), this, HeartbeatInterval, HeartbeatInterval);
        _backstopTimer = new Timer(static o => _ = ((HostedCaptureCoordinator)o!).BackstopTickAsync(), this, BackstopInterval, BackstopInterval);
        // The replay comes after the timers are created, so the first tick already finds an
        // initialized outbox.
        var current = _client.ActiveWorkspaceId;
        if (current is not null)
        {
            OnActiveWorkspaceChanged(current);
        }
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _client.ActiveWorkspaceChanged -= OnActiveWorkspaceChanged;
        if (_focusChangeHooked)
        {
            Mirror.FocusedMatchChanged -= OnMirrorFocusedMatchChanged;
            _focusChangeHooked = false;
        }
        return Task.CompletedTask;
    }

    void OnMirrorFocusedMatchChanged(uint? matchId)
    {
        // A restored or remotely applied focus intent is fresh
        // operator intent by definition: the mismatch that motivated
        // an old confirm-anyway is gone, and the gate must be able to
        // re-evaluate rather than launder the override forward.
        lock (_holdGate)
        {
            _captureHold = false;
            _fingerprintOverride = false;
        }
        FocusedMatchChanged?.Invoke(matchId);
    }

    void OnActiveWorkspaceChanged(string? workspaceId)
    {
        string? previousWorkspace;
        List<(string Scope, long Epoch)> heldSnapshot;
        lock (_stateGate)
        {
            // A repeated notification for the same workspace is a no-op, so the replay at start
            // cannot reset state twice.
            if (_workspaceId == workspaceId)
            {
                return;
            }
            previousWorkspace = _workspaceId;
            // The epochs are captured before the map is cleared, so the former workspace's leases
            // can still be released after the switch.
            heldSnapshot = _scopeLeases.Where(kv => kv.Value.Epoch > 0)
                .Select(kv => (kv.Key, kv.Value.Epoch)).ToList();
            // The old outbox is disposed and a new one is opened inside the same lock. Enqueue and
            // Drain, which read _outbox under this lock, therefore never see a workspace id paired
            // with the other workspace's outbox.
            _outbox?.Dispose();
            _workspaceId = workspaceId;
            _scopeLeases.Clear();
            // The per-scope gates are disposed along with the leases. Any acquire still awaiting
            // an old gate belongs to the previous workspace.
            foreach (var gate in _scopeLeaseLocks.Values)
            {
                gate.Dispose();
            }
            _scopeLeaseLocks.Clear();
            _probeCache.Clear();
            _attempts.Clear();
            _outbox = workspaceId is null
                ? null
                : new CaptureOutbox(OutboxDirectory(workspaceId), MaxRecords, _logger);
        }
        lock (_holdGate)
        {
            _captureHold = false;
            _fingerprintOverride = false;
        }

        // Best-effort release of the FORMER workspace's leases,
        // bounded by the server-side TTL if it never lands.
        if (previousWorkspace is not null)
        {
            foreach (var kv in heldSnapshot)
            {
                // This is fire-and-forget: the switch does not wait on the network. If a release
                // never lands, the lease ends at its server-side TTL.
                _ = ReleaseLeaseAsync(previousWorkspace, kv.Scope, kv.Epoch);
            }
        }

        if (workspaceId is not null)
        {
            _ = DrainAsync();
        }
    }

    static string OutboxDirectory(string workspaceId)
    {
        var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        // Invalid filename characters are replaced with '_'. Two ids that differ only in those
        // characters share one outbox directory.
        return Path.Combine(root, "NordeTec", "HostedCapture", Sanitize(workspaceId));
    }

    static string Sanitize(string s)
    {
        return new string(s.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
    }

    /// <summary>Capture scope for a focused match: one authoritative writer per match.</summary>
    static string ScopeForMatch(uint matchId) => $"match:{matchId}";

    /// <summary>
    /// Pure release decision (test seam): the held scopes the host
    /// should release now are those whose match is no longer the
    /// focused one AND that have no still-pending outbox records (a
    /// focus switch must not strand queued records without their
    /// epoch). Held-but-pending scopes stay leased until they drain.
    /// </summary>
    public static List<string> ScopesToRelease(IEnumerable<string> heldScopes, string? focusedScope, IReadOnlySet<string> pendingScopes)
    {
        // A null focused scope matches no held scope, so with nothing focused every held scope
        // without pending records is released.
        return heldScopes.Where(s => s != focusedScope && !pendingScopes.Contains(s)).ToList();
    }

    // ---- scoping ----

    /// <summary>Routes team-scoped calls (per-game sim loops) to their
    /// match's scope; null for pre-game/unresolvable (the base scope).</summary>
    string? ResolveScope(uint gameId)
    {
        // Game-scoped intents can only belong to games rostered from
        // matches this machine holds, so the mirror resolves the scope
        // with no app-server round trip.
        if (gameId == 0)
        {
            // Game id 0 is pre-game and always maps to the base, unscoped path.
            return null;
        }
        // Only games present in the local mirror resolve to a scope. Unknown games fall back to
        // unscoped.
        return Mirror.GetGameDto(gameId) is { } dto
            ? ScopeForMatch((uint)dto.MatchId)
            : null;
    }

    /// <summary>Routes MarkGameActive and returns once the app server has
    /// APPLIED it. This call is the bootstrap: ship_begin committing is the
    /// instant the live ingestor sees the stream, so the game's
    /// current-game seat (at most a 200 ms GetCurrentGame poll on the
    /// server) must land before ships reference it. Bounded, and fail-open
    /// like WaitForScopeAsync.</summary>
    public async Task RouteSetGameActiveAsync(uint gameId, bool active)
    {
        if (Dropped(CaptureCommandKind.SetGameActive, gameId))
        {
            return;
        }
        Enqueue(
            CaptureCommandKind.SetGameActive,
            active ? $"cap:act:{gameId}" : $"cap:deact:{gameId}",
            new HostedGameActivateDto { GameId = gameId, IsActive = active },
            gameId);
        // This drain is awaited, unlike the other routes, and activation also waits for seating. A
        // deactivate returns right after the drain attempt.
        await DrainAsync().ConfigureAwait(false);
        if (active)
        {
            await WaitForGameSeatedAsync(gameId).ConfigureAwait(false);
        }
    }

    const int SeatTimeoutMs = 3000;
    const int SeatPollMs = 50;

    /// <summary>
    /// Blocks until the server reports <paramref name="gameId"/> as the
    /// current game, or the bound elapses. Polls the SAME query the
    /// server's live ingestor runs to resolve ship stamps (GetCurrentGame:
    /// active or complete), so "seated" here means exactly what the reader
    /// needs. The common path returns on the first poll; a timeout logs and
    /// falls through to the old behavior rather than wedging the sim loop.
    /// </summary>
    async Task WaitForGameSeatedAsync(uint gameId)
    {
        // The loop polls at most 3000/50 = 60 times, plus the query time. On timeout it only logs,
        // and the caller continues.
        for (var waitedMs = 0; waitedMs < SeatTimeoutMs; waitedMs += SeatPollMs)
        {
            var current = await GameDb.GetCurrentGameAsync().ConfigureAwait(false);
            if (current?.GameId == gameId)
            {
                return;
            }
            await Task.Delay(SeatPollMs).ConfigureAwait(false);
        }
        _logger.LogWarning("[HostedCapture] Game {GameId} not seated as current within {Timeout}ms; capture writes may reference a stale current game", gameId, SeatTimeoutMs);
    }

    public async Task RouteGameWinnerAsync(uint gameId, uint? winnerTeamId, float? gameTime)
    {
        if (Dropped(CaptureCommandKind.SetGameWinner, gameId))
        {
            return;
        }
        Enqueue(
            CaptureCommandKind.SetGameWinner,
            $"cap:win:{gameId}",
            new HostedGameWinnerDto { GameId = gameId, WinnerTeamId = winnerTeamId ?? 0 },
            gameId);
        if (gameTime is { } gt)
        {
            Enqueue(
                CaptureCommandKind.UpdateGame,
                $"cap:gt:{gameId}",
                new HostedGameUpdateDto { GameId = gameId, GameTimeSeconds = gt, IsComplete = true, Patch = "" },
                gameId);
        }
        _ = DrainAsync();
        await Task.CompletedTask;
    }

    public async Task RouteSideSwapAsync(uint gameId, IReadOnlyList<uint> orderedTeamIds)
    {
        if (Dropped(CaptureCommandKind.SwapGameSides, gameId))
        {
            return;
        }
        var teams = orderedTeamIds
            .Select((t, i) => new HostedGameTeamDto { TeamId = t, Position = i })
            .ToList();
        // One record for the whole pair so blue-only + red-only within
        // one scan are a single assertion; the positions list is
        // authoritative, so replay/reorder windows cannot re-mutate.
        var key = string.Join('-', orderedTeamIds);
        Enqueue(
            CaptureCommandKind.SwapGameSides,
            $"cap:side:{gameId}:{key}",
            new HostedGameSidesDto { GameId = gameId, Teams = teams },
            gameId);
        _ = DrainAsync();
        await Task.CompletedTask;
    }

    public async Task RouteGameUpdateAsync(GameData game)
    {
        if (Dropped(CaptureCommandKind.UpdateGame, game.GameId))
        {
            return;
        }
        // Full Patch each time (1 Hz): the server replaces the seeded
        // value outright, so seed and backfill converge.
        Enqueue(
            CaptureCommandKind.UpdateGame,
            $"cap:patch:{game.GameId}",
            new HostedGameUpdateDto
            {
                GameId = game.GameId,
                Patch = game.Patch ?? "",
                GameTimeSeconds = game.GameTime ?? 0,
                IsComplete = game.IsComplete
            },
            game.GameId);
        _ = DrainAsync();
        await Task.CompletedTask;
    }

    public async Task RouteDraftEventsAsync(IReadOnlyList<PreGameEvent> events)
    {
        // The hold check uses only the first event's game id. A batch with events from several
        // games is gated as one.
        if (events.Count == 0 || Dropped(CaptureCommandKind.RecordDraftEvent, events[0].GameId))
        {
            return;
        }
        foreach (var ev in events)
        {
            // Key matches the local ExistsByKeyAsync composite (game,
            // time, type, actor, hero) so replay windows cannot double
            // up and the record is directly assertable.
            var key = $"cap:draft:{ev.GameId}:{ev.ActorPUUID:N}:{(int)ev.EventType}:{ev.HeroId}:{ev.EventTime.Ticks}";
            Enqueue(
                CaptureCommandKind.RecordDraftEvent,
                key,
                new HostedRecordDraftEventDto
                {
                    GameId = ev.GameId,
                    ActorPuuid = ev.ActorPUUID.ToString(),
                    TargetActorId = ev.TargetActorId?.ToString() ?? "",
                    EventType = ev.EventType,
                    HeroIdentifier = ev.HeroIdentifier ?? "",
                    HeroId = ev.HeroId,
                    EventTimeTicks = ev.EventTime.Ticks,
                    TeamId = ev.TeamId
                },
                ev.GameId);
        }
        _ = DrainAsync();
        await Task.CompletedTask;
    }

    public async Task RouteDraftClearAsync(uint gameId)
    {
        if (Dropped(CaptureCommandKind.ClearDraft, gameId))
        {
            return;
        }
        Enqueue(
            CaptureCommandKind.ClearDraft,
            $"cap:draftclear:{gameId}:{DateTime.UtcNow.Ticks}",
            new HostedClearDraftDto { GameId = gameId },
            gameId);
        _ = DrainAsync();
        await Task.CompletedTask;
    }

    public async Task RoutePostGameAsync(
        uint gameId,
        PostGameDataType dataType,
        IReadOnlyList<PostGamePlayerInfo> players,
        IReadOnlyList<PostGameTeamInfo> teams,
        IReadOnlyList<PlayerDeath> deaths,
        IReadOnlyList<PickInGame> picks)
    {
        if (Dropped(CaptureCommandKind.StorePostGame, gameId))
        {
            return;
        }
        Enqueue(
            CaptureCommandKind.StorePostGame,
            $"cap:pg:{gameId}:{(int)dataType}",
            new HostedStorePostGameDto
            {
                GameId = gameId,
                DataType = (HostedPostGameDataType)dataType,
                Players = players.Select(HostedPostGameMapping.ToPlayerDto).ToList(),
                Teams = teams.Select(t => HostedPostGameMapping.ToTeamDto(t, t.TeamId)).ToList(),
                Deaths = deaths.Select(HostedPostGameMapping.ToDeathDto).ToList(),
                Picks = picks.Select(HostedPostGameMapping.ToPickDto).ToList()
            },
            gameId);
        _ = DrainAsync();
        await Task.CompletedTask;
    }

    public async Task<PlayerReconcileOutcome> RouteReconcilePlayerAsync(
        IReadOnlyList<TeamWithMembers> teamsInGame,
        int sideIndex,
        Guid livePuuid,
        string? alias,
        string? tag,
        bool allowInsert,
        uint gameId)
    {
        if (CaptureHold)
        {
            _logger.LogDebug(
                "[HostedCapture] Dropping reconcile for {Alias}#{Tag}: capture is on hold (lobby mismatch)",
                alias, tag);
            return PlayerReconcileOutcome.Unchanged;
        }

        // Match identity is (game | teams | side | alias | tag), same as
        // the local method, so distinct keys and distinct side ordering
        // (the 4v4 INTER-OP shape) never silently drop a player.
        var dto = new HostedReconcilePlayerDto
        {
            WorkspaceId = WorkspaceIdOrEmpty(),
            IdempotencyKey = $"cap:roster:{gameId}:{(teamsInGame.Count > 0 ? teamsInGame[0].TeamId : 0u)}:{sideIndex}:{alias}:{tag}",
            GameId = gameId,
            TeamIds = teamsInGame.Select(t => (long)t.TeamId).ToList(),
            SideIndex = sideIndex,
            Puuid = livePuuid == Guid.Empty ? "" : livePuuid.ToString(),
            Alias = alias,
            Tag = tag,
            AllowInsert = allowInsert
        };

        var scope = ResolveScope(gameId);
        // Only game-scoped reconciles try a direct call. A pre-game call (gameId 0 or no mirrored
        // game) has epoch 0 and goes straight to the outbox.
        var epoch = scope is null ? 0 : await EnsureLeaseAsync(scope).ConfigureAwait(false);
        if (epoch > 0 && Connected)
        {
            try
            {
                dto.LeaseEpoch = epoch;
                var result = await _client.ReconcilePlayerAsync(dto).ConfigureAwait(false);
                if (result.Success)
                {
                    return MapReconcileOutcome(result.Outcome);
                }
                // Lost-lease verdicts fall through to the outbox so the drain can re-acquire the
                // lease and replay. Any other conflict is final and returns Unchanged.
                if (!IsLostLease(result.ConflictCode))
                {
                    // A data conflict (team_mismatch/duplicate_alias) will fail
                    // identically on every peer: do not round-trip or replay it.
                    _logger.LogWarning("[HostedCapture] Reconcile failed ({Conflict}); not retrying", result.ConflictCode);
                    return PlayerReconcileOutcome.Unchanged;
                }
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "[HostedCapture] Reconcile dispatch failed; queueing for replay");
            }
        }

        // This is reached after a transport failure, a lost lease, no lease, or no connection. The
        // caller always gets Unchanged, because the real outcome arrives only when the record
        // replays.
        Enqueue(CaptureCommandKind.ReconcilePlayer, dto.IdempotencyKey, dto, gameId);
        _ = DrainAsync();
        return PlayerReconcileOutcome.Unchanged;
    }

    // ---- outbox + drain ----

    bool Dropped(CaptureCommandKind kind, uint gameId)
    {
        if (!CaptureHold)
        {
            return false;
        }
        _logger.LogDebug("[HostedCapture] Dropping {Kind} for game {GameId}: capture is on hold (lobby mismatch)", kind, gameId);
        return true;
    }

    void Enqueue(CaptureCommandKind kind, string idempotencyKey, object dto, uint gameId)
    {
        CaptureOutbox? outbox;
        string? workspaceId;
        long epoch = 0;
        var scope = ResolveScope(gameId);
        lock (_stateGate)
        {
            outbox = _outbox;
            workspaceId = _workspaceId;
            if (scope is not null && _scopeLeases.TryGetValue(scope, out var l))
            {
                // A record is stamped with the epoch held when it is enqueued. It is 0 when the
                // scope is unheld or unresolvable, and it is not refreshed here.
                epoch = l.Epoch; // 0 when unheld -> engine parks at replay
            }
        }
        // With no active workspace the record is dropped, not queued. Nothing is persisted until a
        // workspace becomes active.
        if (outbox is null || workspaceId is null)
        {
            _logger.LogWarning("[HostedCapture] Dropping {Kind} {Key}: no active workspace outbox", kind, idempotencyKey);
            return;
        }
        StampCommon(dto, workspaceId, idempotencyKey);
        outbox.Append(kind, idempotencyKey, epoch, System.Text.Json.JsonSerializer.Serialize(dto, CaptureOutbox.JsonOptions), scope);
    }

    static void StampCommon(object dto, string workspaceId, string key)
    {
        switch (dto)
        {
            case HostedGameActivateDto x: x.WorkspaceId = workspaceId; x.IdempotencyKey = key; break;
            case HostedGameWinnerDto x: x.WorkspaceId = workspaceId; x.IdempotencyKey = key; break;
            case HostedGameSidesDto x: x.WorkspaceId = workspaceId; x.IdempotencyKey = key; break;
            case HostedGameUpdateDto x: x.WorkspaceId = workspaceId; x.IdempotencyKey = key; break;
            case HostedRecordDraftEventDto x: x.WorkspaceId = workspaceId; x.IdempotencyKey = key; break;
            case HostedClearDraftDto x: x.WorkspaceId = workspaceId; x.IdempotencyKey = key; break;
            case HostedStorePostGameDto x: x.WorkspaceId = workspaceId; x.IdempotencyKey = key; break;
            case HostedClearPostGameDto x: x.WorkspaceId = workspaceId; x.IdempotencyKey = key; break;
            case HostedReconcilePlayerDto x: x.WorkspaceId = workspaceId; x.IdempotencyKey = key; break;
        }
    }

    /// <summary>
    /// Serial drain (AD-11/AD-16): replay whenever capability-ready, on
    /// availability-change, and on the backstop timer, with type-aware
    /// ack (drop-duplicate / redo-on-lost-lease).
    /// </summary>
    async Task DrainAsync()
    {
        if (_disposed || !_runtimeContext.AllowsExternalEffects)
        {
            return;
        }
        CaptureOutbox? outbox;
        lock (_stateGate)
        {
            outbox = _outbox;
        }
        if (outbox is null || !Connected)
        {
            return;
        }
        // WaitAsync(0) never queues. A caller that finds a drain in flight returns at once, and
        // its records are picked up by that drain or the next trigger, including the backstop tick
        // every 5 seconds.
        if (!await _drainLock.WaitAsync(0).ConfigureAwait(false))
        {
            return; // another drain is in flight
        }
        try
        {
            // Planning (scope resolution, lease acquisition, the
            // satisfied-check, dispatch, terminal classification)
            // lives in CaptureDrainPlanner, where tests can reach it
            // without the singletons this class resolves lazily.
            var outcome = await CaptureDrainPlanner.DrainAsync(
                outbox.ReadLive(),
                TryGetGameId,
                ResolveScope,
                EnsureLeaseAsync,
                IsAlreadySatisfiedAsync,
                DispatchAsync,
                IsDestructive,
                _attempts,
                MaxTerminalAttempts,
                () => !_disposed && Connected && _runtimeContext.AllowsExternalEffects,
                _logger).ConfigureAwait(false);

            // A typed lease-loss verdict voids the local epoch for that
            // scope so the next drain re-acquires it; the redone
            // mutation still rejects at the server if stale.
            if (outcome.LostScopes.Count > 0)
            {
                lock (_stateGate)
                {
                    foreach (var scope in outcome.LostScopes)
                    {
                        _scopeLeases.Remove(scope);
                    }
                }
            }

            if (outcome.AckedIds.Count > 0)
            {
                // Only acknowledged ids are removed. Compaction runs only when something was
                // acknowledged.
                outbox.Ack(outcome.AckedIds);
                await outbox.CompactAsync().ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[HostedCapture] Drain failed");
        }
        finally
        {
            _drainLock.Release();
        }
    }

    static uint? TryGetGameId(CaptureRecord rec)
    {
        try
        {
            // Only GameId is needed for scope resolution; every record
            // kind carries it, so a partial projection beats switching
            // the deserialize over all the DTO types.
            var carrier = System.Text.Json.JsonSerializer.Deserialize<GameIdCarrier>(rec.PayloadJson, CaptureOutbox.JsonOptions);
            // A missing or non-positive GameId, or unparsable JSON, yields null, the same as an
            // unscoped record.
            var id = carrier?.GameId ?? 0;
            // The payload stores GameId as long. Values above uint range would wrap in this cast.
            return id > 0 ? (uint)id : null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// This partial projection reads only GameId and ignores every other payload field.
    /// </summary>
    sealed record GameIdCarrier(long GameId);

    async Task<(bool, string)> DispatchAsync(CaptureRecord rec, long epoch)
    {
        switch (rec.Kind)
        {
            case CaptureCommandKind.SetGameActive:
            {
                var d = Deserialize<HostedGameActivateDto>(rec.PayloadJson);
                d.LeaseEpoch = epoch;
                var r = await _client.SetGameActiveAsync(d).ConfigureAwait(false);
                return Result(r);
            }
            case CaptureCommandKind.SetGameWinner:
            {
                var d = Deserialize<HostedGameWinnerDto>(rec.PayloadJson);
                d.LeaseEpoch = epoch;
                var r = await _client.SetGameWinnerAsync(d).ConfigureAwait(false);
                return Result(r);
            }
            case CaptureCommandKind.SwapGameSides:
            {
                var d = Deserialize<HostedGameSidesDto>(rec.PayloadJson);
                d.LeaseEpoch = epoch;
                var r = await _client.SwapGameSidesAsync(d).ConfigureAwait(false);
                return Result(r);
            }
            case CaptureCommandKind.UpdateGame:
            {
                var d = Deserialize<HostedGameUpdateDto>(rec.PayloadJson);
                d.LeaseEpoch = epoch;
                var r = await _client.UpdateGameAsync(d).ConfigureAwait(false);
                return Result(r);
            }
            case CaptureCommandKind.RecordDraftEvent:
            {
                var d = Deserialize<HostedRecordDraftEventDto>(rec.PayloadJson);
                d.LeaseEpoch = epoch;
                var r = await _client.RecordDraftEventAsync(d).ConfigureAwait(false);
                return Result(r);
            }
            case CaptureCommandKind.ClearDraft:
            {
                var d = Deserialize<HostedClearDraftDto>(rec.PayloadJson);
                d.LeaseEpoch = epoch;
                var r = await _client.ClearDraftAsync(d).ConfigureAwait(false);
                return Result(r);
            }
            case CaptureCommandKind.StorePostGame:
            {
                var d = Deserialize<HostedStorePostGameDto>(rec.PayloadJson);
                d.LeaseEpoch = epoch;
                var r = await _client.StorePostGameAsync(d).ConfigureAwait(false);
                return Result(r);
            }
            case CaptureCommandKind.ClearPostGame:
            {
                var d = Deserialize<HostedClearPostGameDto>(rec.PayloadJson);
                d.LeaseEpoch = epoch;
                var r = await _client.ClearPostGameAsync(d).ConfigureAwait(false);
                return Result(r);
            }
            case CaptureCommandKind.ReconcilePlayer:
            {
                var d = Deserialize<HostedReconcilePlayerDto>(rec.PayloadJson);
                d.LeaseEpoch = epoch;
                var r = await _client.ReconcilePlayerAsync(d).ConfigureAwait(false);
                return (r.Success, r.ConflictCode ?? "");
            }
            default:
                // An unknown kind returns a failure with the conflict code "unknown_kind". The
                // planner decides whether that is terminal.
                return (false, "unknown_kind");
        }
    }

    static (bool, string) Result(HostedMutationResultDto r) => (r.Success, r.ConflictCode ?? "");

    /// <summary>
    /// Already-durable check (SG-1 / G2): an indeterminate ship
    /// (timeout / transport loss) may have LANDED, and the reconnect
    /// backstop drain must not replay a destructive mutation over
    /// post-destruction data. Only the kinds whose post-state is
    /// distinguishable are consulted; a read failure reports "not
    /// satisfied", so the record is sent.
    /// </summary>
    async Task<bool> IsAlreadySatisfiedAsync(CaptureRecord rec)
    {
        try
        {
            switch (rec.Kind)
            {
                case CaptureCommandKind.SetGameActive:
                {
                    var d = Deserialize<HostedGameActivateDto>(rec.PayloadJson);
                    var game = await GameDb.GetGameAsync((uint)d.GameId).ConfigureAwait(false);
                    if (game is null)
                    {
                        return false;
                    }
                    // activate: landed once complete; deactivate: landed once
                    // no longer active.
                    return d.IsActive ? game.IsComplete : !game.IsActive;
                }
                case CaptureCommandKind.SetGameWinner:
                {
                    var d = Deserialize<HostedGameWinnerDto>(rec.PayloadJson);
                    var game = await GameDb.GetGameAsync((uint)d.GameId).ConfigureAwait(false);
                    // A winner counts as landed only when the game is both complete and has a
                    // winner id.
                    return game is not null && game.IsComplete
                        && game.GameWinnerId is not null;
                }
                default:
                    return false;
            }
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "[HostedCapture] satisfied-check failed for {Kind}; will send", rec.Kind);
            return false;
        }
    }

    /// <summary>
    /// Only the two clear kinds count as destructive.
    /// </summary>
    static bool IsDestructive(CaptureCommandKind kind) =>
        kind is CaptureCommandKind.ClearDraft or CaptureCommandKind.ClearPostGame;

    /// <summary>
    /// Per-scope lease with local reuse (lease-design ack rule 5): a
    /// fresh heartbeat makes the next write free. Contended (another
    /// machine holds the same scope) parks it.
    /// </summary>
    async Task<long> EnsureLeaseAsync(string scope)
    {
        if (!_runtimeContext.AllowsExternalEffects)
        {
            return 0;
        }

        string? workspaceId;
        lock (_stateGate)
        {
            workspaceId = _workspaceId;
            // Ownership is checked locally first: a still-fresh held
            // lease is reused without a round trip.
            if (workspaceId is not null && Held(scope, out var held))
            {
                // The local reuse check runs under the state lock only and makes no network call.
                return held;
            }
        }
        // An unconnected or workspace-less machine gets epoch 0, which callers treat as parked.
        if (workspaceId is null || !Connected)
        {
            return 0;
        }

        // Acquisitions are serialized per scope, so concurrent writers to the same match make a
        // single acquire call. Different scopes do not block each other.
        var gate = ScopeLeaseLock(scope);
        await gate.WaitAsync().ConfigureAwait(false);
        try
        {
            lock (_stateGate)
            {
                // The workspace and the local lease are re-read after taking the gate. A
                // concurrent caller may have acquired the scope, or the workspace may have
                // changed, while this one waited.
                workspaceId = _workspaceId;
                if (workspaceId is not null && Held(scope, out var held))
                {
                    return held;
                }
            }
            if (workspaceId is null || !Connected)
            {
                return 0;
            }

            var acq = await _client.AcquireCaptureLeaseAsync(new HostedLeaseAcquireDto
            {
                WorkspaceId = workspaceId,
                HolderId = _holderId,
                Scope = scope
            }).ConfigureAwait(false);

            if (acq.Acquired)
            {
                lock (_stateGate)
                {
                    _scopeLeases[scope] = new ScopeLease(acq.Epoch, acq.ExpiresAtTicks);
                }
                _logger.LogInformation("[HostedCapture] Holding capture lease for {WorkspaceId} scope {Scope} at epoch {Epoch}", workspaceId, scope, acq.Epoch);
                return acq.Epoch;
            }

            lock (_stateGate)
            {
                // A contended acquire drops any stale local entry. Later writes then read epoch 0
                // and are parked rather than stamped with a lease this machine no longer owns.
                _scopeLeases.Remove(scope);
            }
            _logger.LogInformation("[HostedCapture] Capture lease for {WorkspaceId} scope {Scope} owned by another machine (holder {Holder}); parking", workspaceId, scope, acq.HolderId);
            return 0;
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "[HostedCapture] Lease acquire failed for scope {Scope}", scope);
            return 0;
        }
        finally
        {
            gate.Release();
        }
    }

    bool Held(string scope, out long epoch)
    {
        // A lease counts as held only while more than 5 seconds of its server expiry remain. With
        // an expiry at 12:00:10 and a check at 12:00:06, the lease is treated as unheld and
        // re-acquired, so a write is never stamped with an epoch that could lapse in flight.
        if (_scopeLeases.TryGetValue(scope, out var l) && l.Epoch > 0 && l.ExpiresTicks > DateTime.UtcNow.AddSeconds(5).Ticks)
        {
            epoch = l.Epoch;
            return true;
        }
        epoch = 0;
        return false;
    }

    SemaphoreSlim ScopeLeaseLock(string scope)
    {
        lock (_stateGate)
        {
            if (!_scopeLeaseLocks.TryGetValue(scope, out var gate))
            {
                gate = new SemaphoreSlim(1, 1);
                _scopeLeaseLocks[scope] = gate;
            }
            return gate;
        }
    }

    async Task HeartbeatTickAsync()
    {
        if (_disposed || !_runtimeContext.AllowsExternalEffects)
        {
            return;
        }
        string? workspaceId;
        List<(string Scope, long Epoch)> held;
        CaptureOutbox? outbox;
        lock (_stateGate)
        {
            workspaceId = _workspaceId;
            // The snapshot is taken under the lock. Network calls then run outside it, with epoch
            // checks on write-back.
            held = _scopeLeases.Where(kv => kv.Value.Epoch > 0).Select(kv => (kv.Key, kv.Value.Epoch)).ToList();
            outbox = _outbox;
        }
        // There is nothing to heartbeat or release without held leases. The focused scope is
        // acquired lazily on its first write.
        if (workspaceId is null || held.Count == 0 || !Connected)
        {
            return;
        }

        // Release rule: a lease must not outlive its focused-match reason.
        // Leases held on a non-focused match scope release once that
        // scope's outbox records have drained (handoff requirement); the
        // server TTL is the backstop either way (expiry is always safe).
        var focusedScope = Mirror.FocusedMatchId is { } fm ? ScopeForMatch(fm) : null;
        // Only scoped records count as pending. Unscoped records never keep a lease alive.
        var pendingScopes = outbox is null
            ? new HashSet<string>()
            : outbox.ReadLive().Where(r => r.Scope is not null).Select(r => r.Scope!).ToHashSet();
        // A held scope is released only when it is not the focused one and has no live outbox
        // records. A scope with pending records keeps its lease, so those records still ship under
        // their epoch.
        var toRelease = ScopesToRelease(held.Select(h => h.Scope), focusedScope, pendingScopes)
            .ToHashSet();
        foreach (var (scope, epoch) in held)
        {
            if (toRelease.Contains(scope))
            {
                lock (_stateGate)
                {
                    // The lease is removed only if the epoch still matches the snapshot. A lease
                    // re-acquired at a new epoch after the snapshot was taken is kept.
                    if (_scopeLeases.TryGetValue(scope, out var cur) && cur.Epoch == epoch)
                    {
                        _scopeLeases.Remove(scope);
                    }
                }
                _logger.LogInformation("[HostedCapture] Releasing capture lease for scope {Scope} (not focused, outbox drained)", scope);
                await ReleaseLeaseAsync(workspaceId, scope, epoch).ConfigureAwait(false);
                continue;
            }
            try
            {
                var hb = await _client.HeartbeatCaptureLeaseAsync(new HostedLeaseHeartbeatDto
                {
                    WorkspaceId = workspaceId,
                    HolderId = _holderId,
                    Epoch = epoch,
                    Scope = scope
                }).ConfigureAwait(false);

                lock (_stateGate)
                {
                    // This applies the heartbeat verdict only to the epoch that was sent. If the
                    // scope was lost or re-acquired during the await, the newer entry is left
                    // untouched.
                    if (_scopeLeases.TryGetValue(scope, out var cur) && cur.Epoch == epoch)
                    {
                        if (hb.Acquired)
                        {
                            cur.ExpiresTicks = hb.ExpiresAtTicks;
                        }
                        else
                        {
                            _scopeLeases.Remove(scope);
                        }
                    }
                }
                if (!hb.Acquired)
                {
                    _logger.LogWarning("[HostedCapture] Lost the capture lease for scope {Scope} (heartbeat rejected; now held by {Holder} at epoch {Epoch})", scope, hb.HolderId, hb.Epoch);
                }
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "[HostedCapture] Heartbeat failed for scope {Scope}", scope);
            }
        }
    }

    /// <summary>
    /// Availability-change backstop (AD-16): drain whenever records are
    /// pending so a quiet workspace still drains after a reconnect.
    /// </summary>
    async Task BackstopTickAsync()
    {
        if (_disposed || !_runtimeContext.AllowsExternalEffects)
        {
            return;
        }
        CaptureOutbox? outbox;
        lock (_stateGate)
        {
            outbox = _outbox;
        }
        // The drain runs only while records are pending and the client is authenticated.
        if (outbox is null || outbox.IsEmpty() || !Connected)
        {
            return;
        }
        await DrainAsync().ConfigureAwait(false);
    }

    async Task ReleaseLeaseAsync(string workspaceId, string scope, long epoch)
    {
        // An epoch of 0 or less means no lease was ever granted, so there is nothing to release.
        if (epoch <= 0 || !Connected)
        {
            return;
        }
        try
        {
            await _client.ReleaseCaptureLeaseAsync(new HostedLeaseReleaseDto
            {
                WorkspaceId = workspaceId,
                HolderId = _holderId,
                Epoch = epoch,
                Scope = scope
            }).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "[HostedCapture] Lease release failed for scope {Scope} (will expire on its own)", scope);
        }
    }

    // ---- small helpers ----

    bool Connected => _client.IsAuthenticated;

    string WorkspaceIdOrEmpty()
    {
        lock (_stateGate)
        {
            return _workspaceId ?? "";
        }
    }

    // The lost-lease verdicts the server can return: the local epoch for
    // the scope is void and must be re-acquired.
    static bool IsLostLease(string? conflict) => conflict
        is "capture_lease_required"
        or "stale_lease_epoch";

    /// <summary>
    /// Any unrecognized server outcome maps to Unchanged.
    /// </summary>
    static PlayerReconcileOutcome MapReconcileOutcome(string outcome) => outcome switch
    {
        "updated" => PlayerReconcileOutcome.Updated,
        "added" => PlayerReconcileOutcome.Added,
        "add_suppressed" => PlayerReconcileOutcome.AddSuppressed,
        _ => PlayerReconcileOutcome.Unchanged
    };

    static T Deserialize<T>(string json) =>
        System.Text.Json.JsonSerializer.Deserialize<T>(json, CaptureOutbox.JsonOptions)!;

    public void Dispose()
    {
        // The flag is set first, so a timer callback or drain that is already running bails out at
        // its next check.
        _disposed = true;
        _heartbeatTimer?.Dispose();
        _backstopTimer?.Dispose();
        // Best-effort release of every held scope so a stopping host
        // hands all its matches off quickly instead of holding each to
        // TTL expiry.
        string? workspaceId;
        List<(string Scope, long Epoch)> held;
        lock (_stateGate)
        {
            workspaceId = _workspaceId;
            held = _scopeLeases.Where(kv => kv.Value.Epoch > 0).Select(kv => (kv.Key, kv.Value.Epoch)).ToList();
        }
        if (workspaceId is not null)
        {
            foreach (var (scope, epoch) in held)
            {
                try
                {
                    // This blocks synchronously for at most 3 seconds per held scope, so with four
                    // held scopes dispose can stall for up to 12 seconds. Any timeout or failure
                    // is logged and the lease is left to expire at the server TTL.
                    ReleaseLeaseAsync(workspaceId, scope, epoch).WaitAsync(TimeSpan.FromSeconds(3)).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "[HostedCapture] Lease release for scope {Scope} timed out/failed during dispose; leaving it to TTL", scope);
                }
            }
        }

        // The outbox and the gates are disposed under the state lock, so no concurrent reader
        // grabs them mid-dispose.
        lock (_stateGate)
        {
            _outbox?.Dispose();
            foreach (var gate in _scopeLeaseLocks.Values)
            {
                gate.Dispose();
            }
            _scopeLeaseLocks.Clear();
        }
        _drainLock.Dispose();
    }
}
