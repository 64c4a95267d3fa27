using MiviDex.Common.Config;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Rpc.Contracts;
using MiviDex.Rpc.Contracts.Generated;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services.HostedData;

/// <summary>
/// Orchestrates the Hosted Data flow over the existing Broadcast Server connection: elevates
/// the connection when the Broadcast Server's hosted data is enabled, and (once elevated) exposes
/// workspace management.
/// The workspace layer is independent of the mirror: <see cref="HostedWorkspaceMirror"/> is injected only when
/// the local Hosted Data database is open. <see cref="ActivateWorkspaceAsync"/> throws when it is absent and
/// returns false when the client isn't elevated.
/// </summary>
public sealed class HostedWorkspaceClient : IHostedService, IDisposable
{
    private readonly IBroadcastRpcConnection _hub;
    private readonly IHostedDataTokenProvider _tokenProvider;
    private readonly ILogger<HostedWorkspaceClient> _logger;
    private readonly HostedWorkspaceMirror? _mirror;
    private readonly HostedAssetCache? _assetCache;
    private readonly HostedModeConfig? _modeConfig;
    private readonly HostedCacheDatabase? _cache;
    private readonly System.Threading.Timer _reauthTimer;
    private readonly SemaphoreSlim _authGate = new(1, 1);
    /// <summary>Serializes (re)activation and change-stream (re)bootstrap so two concurrent ApplySnapshot
    /// calls can't interleave into the shared mirror DB.</summary>
    private readonly SemaphoreSlim _activationGate = new(1, 1);
    private readonly object _workspaceInfoGate = new();
    private readonly Dictionary<string, WorkspaceDto> _workspaceInfo = new();
    private volatile HostedWorkspaceIdentity? _identity;
    private string? _activeWorkspaceId;
    private RpcClientSubscription<HostedChangeDto>? _changeSubscription;
    private bool _snapshotRequiredHooked;

    /// <summary>The workspace id remembered across app launches. Re-focused after the first successful
    /// connect (see <see cref="OnClientConnectedAsync"/>), since activation needs an RPC channel.</summary>
    private volatile string? _pendingReactivationWorkspaceId;

    public HostedWorkspaceClient(
        IBroadcastRpcConnection hub,
        IHostedDataTokenProvider tokenProvider,
        ILogger<HostedWorkspaceClient> logger,
        HostedWorkspaceMirror? mirror = null,
        HostedModeConfig? modeConfig = null,
        HostedAssetCache? assetCache = null,
        HostedCacheDatabase? cache = null)
    {
        this._hub = hub;
        this._tokenProvider = tokenProvider;
        this._logger = logger;
        this._mirror = mirror;
        this._modeConfig = modeConfig;
        this._assetCache = assetCache;
        this._cache = cache;

        // Re-authenticates shortly before the token expires; idle until an elevation schedules it.
        _reauthTimer = new System.Threading.Timer(_ => AuthenticateAsync(), null,
            System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
    }

    /// <summary>The workspace currently mirrored into the local Hosted Data database, or null.</summary>
    public string? ActiveWorkspaceId => _activeWorkspaceId;

    /// <summary>
    /// The workspace recorded as last active in <c>hostedmode.json</c>, staged for re-focus once the
    /// client authenticates. Lets the shell hydrate the workspace info cache before the first
    /// connection resolves — see <see cref="OnClientConnectedAsync"/>.
    /// </summary>
    public string? PendingReactivationWorkspaceId => _pendingReactivationWorkspaceId;

    /// <summary>The last established elevation, or null when hosted data isn't usable right now.</summary>
    public HostedWorkspaceIdentity? Identity => _identity;

    public bool IsAuthenticated => _identity is not null;

    /// <summary>Whether the underlying Broadcast Server connection is up (independent of elevation).</summary>
    public bool IsConnected => _hub.RpcClient?.IsConnected == true;

    public BroadcastConnectionState ConnectionState => _hub.State;
    public string? ConnectionError => _hub.LastError;

    /// <summary>Raised when the elevation state changes (null after a disconnect or denial).</summary>
    public event Action<HostedWorkspaceIdentity?>? IdentityChanged;

    /// <summary>Raised when the mirrored workspace changes (null after deactivation).</summary>
    public event Action<string?>? ActiveWorkspaceChanged;

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Restore the persisted selection so the UI can offer the hosted selection immediately;
        // re-focusing for real needs a connected client, and the Broadcast Server can be down at
        // launch — so OnClientConnectedAsync retries it after every (re)connect.
        if (this._mirror != null && !string.IsNullOrEmpty(this._modeConfig?.ActiveWorkspaceId))
        {
            this._pendingReactivationWorkspaceId = this._modeConfig!.ActiveWorkspaceId;
            this._logger.LogInformation(
                "[HostedWorkspace] Will re-focus workspace {WorkspaceId} from the previous session once connected",
                this._pendingReactivationWorkspaceId);
        }

        // Subscribe before checking the current client, so a client created between the two steps
        // is still attached. A client that is already connected has raised its Connected event, so
        // the connect handling has to be started here by hand.
        _hub.RpcClientCreated += OnRpcClientCreated;
        if (_hub.RpcClient is { } client)
        {
            AttachClient(client);
            // The call is not awaited, so StartAsync never blocks host startup on authentication
            // or snapshot RPCs. Failures inside it are logged, not thrown.
            if (client.IsConnected) _ = OnClientConnectedAsync();
        }
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _hub.RpcClientCreated -= OnRpcClientCreated;
        return Task.CompletedTask;
    }

    private void OnRpcClientCreated(RpcClient client) => AttachClient(client);

    private void AttachClient(RpcClient client)
    {
        // The handlers are never detached. Each client passed here keeps calling back into this
        // instance for as long as that client lives.
        client.Connected += () => _ = OnClientConnectedAsync();
        // A disconnect clears the identity, which also stops the reauth timer. The next Connected
        // event has to authenticate again before hosted calls succeed.
        client.Disconnected += () => SetIdentity(null);
    }

    private async Task OnClientConnectedAsync()
    {
        // Elevation comes first: resubscribing and re-focusing both issue hosted RPCs that need an
        // authenticated connection.
        if (!await AuthenticateAsync().ConfigureAwait(false))
            return;

        // An active workspace wins over the pending id. After a reconnect the mirror still holds
        // data, so only the stream has to be reopened, not a new snapshot taken.
        if (_activeWorkspaceId is not null)
        {
            // Reconnect: the server subscription is gone, so reopen it from the mirror's last seq.
            try
            {
                await ResubscribeActiveWorkspaceAsync()
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex,
                    "[HostedWorkspace] Re-subscribe after (re)connect failed");
            }
            return;
        }

        // Resume hosted mode after a restart (or a Broadcast Server drop). Failures are logged but
        // don't clear the intent; the next (re)connect retries. A 404 (deleted remotely) is handled
        // inside ActivateWorkspaceAsync, which clears the pending id.
        var pending = this._pendingReactivationWorkspaceId;
        if (pending is null)
            return;

        try
        {
            // ActivateWorkspaceAsync returns false for "not elevated" and for transient snapshot
            // failures. In both cases the pending id stays set, so the next Connected event tries
            // again.
            var activated = await ActivateWorkspaceAsync(pending).ConfigureAwait(false);
            if (!activated)
                this._logger.LogInformation(
                    "[HostedWorkspace] Deferred re-focus of {WorkspaceId}; will retry on reconnect",
                    pending);
        }
        catch (Exception ex)
        {
            this._logger.LogWarning(ex,
                "[HostedWorkspace] Re-focus of {WorkspaceId} threw; will retry on reconnect",
                pending);
        }
    }

    /// <summary>
    /// Elevates this connection to the user's workspace profile. Returns true on success.
    /// Guests and outages leave the connection unelevated — never an error.
    /// </summary>
    public async Task<bool> AuthenticateAsync(CancellationToken ct = default)
    {
        // Serializes elevation so the reauth timer, reconnect handling and the 401 retry in
        // CallWithReauthAsync don't send overlapping authenticate calls or race on SetIdentity.
        await _authGate.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            var client = _hub.RpcClient;
            if (client is null || !client.IsConnected)
            {
                SetIdentity(null);
                return false;
            }

            // An empty or null token means there is no signed-in user (guest). That is treated as
            // "not elevated", not as an error.
            var token = await _tokenProvider.GetTokenAsync(ct).ConfigureAwait(false);
            if (string.IsNullOrEmpty(token))
            {
                SetIdentity(null);
                return false;
            }

            // The token is sent as the whole argument object for workspace.authenticate.
            var result = await client.CallAsync<WorkspaceAuthResultDto>(
                "workspace.authenticate", token, ct).ConfigureAwait(false);

            var identity = new HostedWorkspaceIdentity(
                result.UserId, result.HasHostedDataFeature,
                System.DateTimeOffset.FromUnixTimeSeconds(result.ExpiresAtUnix));
            SetIdentity(identity);
            ScheduleReauth(identity.ExpiresAt);

            _logger.LogInformation("[HostedWorkspace] Authenticated as {UserId} (entitled: {Entitled})",
                identity.UserId, identity.HasHostedDataFeature);
            return true;
        }
        catch (RpcException ex) when (ex.Code == 503)
        {
            _logger.LogDebug("[HostedWorkspace] Server has hosted data disabled");
            SetIdentity(null);
            return false;
        }
        catch (RpcException ex) when (ex.Code == 401)
        {
            // Drop the cached token so the next AuthenticateAsync asks the provider for a new one
            // instead of resending the rejected value.
            _logger.LogDebug("[HostedWorkspace] Token rejected; invalidating");
            _tokenProvider.Invalidate();
            SetIdentity(null);
            return false;
        }
        catch (Exception ex)
        {
            // Any other failure, including cancellation through ct, leaves the connection
            // unelevated and returns false instead of throwing.
            _logger.LogDebug(ex, "[HostedWorkspace] Elevation failed");
            SetIdentity(null);
            return false;
        }
        finally
        {
            _authGate.Release();
        }
    }

    public async Task<WorkspaceListDto> ListWorkspacesAsync(CancellationToken ct = default)
    {
        var list = await CallWithReauthAsync<WorkspaceListDto>("workspace.list", null, ct).ConfigureAwait(false);
        lock (_workspaceInfoGate)
        {
            // The cache is rebuilt from scratch, so workspaces removed on the server disappear
            // from GetCachedWorkspace after the next list.
            _workspaceInfo.Clear();
            foreach (var w in list.Workspaces) _workspaceInfo[w.WorkspaceId] = w;
        }
        return list;
    }

    /// <summary>Cached workspace info (populated by <see cref="ListWorkspacesAsync"/>); null until known.</summary>
    public WorkspaceDto? GetCachedWorkspace(string workspaceId)
    {
        lock (_workspaceInfoGate) return _workspaceInfo.GetValueOrDefault(workspaceId);
    }

    public Task<WorkspaceDto> GetWorkspaceAsync(string workspaceId, CancellationToken ct = default)
        => CallWithReauthAsync<WorkspaceDto>("workspace.get", workspaceId, ct);

    public Task<WorkspaceDto> CreateWorkspaceAsync(string name, CancellationToken ct = default)
        => CallWithReauthAsync<WorkspaceDto>("workspace.create", name, ct);

    public Task<WorkspaceDto> DeleteWorkspaceAsync(string workspaceId, CancellationToken ct = default)
        => CallWithReauthAsync<WorkspaceDto>("workspace.delete", workspaceId, ct);

    public Task<HostedSnapshotDto> GetSnapshotAsync(string workspaceId, CancellationToken ct = default)
        => CallWithReauthAsync<HostedSnapshotDto>("hosteddata.get_snapshot", workspaceId, ct);

    /// <summary>
    /// Makes <paramref name="workspaceId"/> the locally mirrored workspace: fetches its snapshot,
    /// writes it into the local database, then subscribes to the change stream from that snapshot's
    /// seq. Returns false when the client isn't elevated or the snapshot can't be fetched; throws when
    /// the local Hosted Data database isn't open.
    /// </summary>
    public async Task<bool> ActivateWorkspaceAsync(string workspaceId, CancellationToken ct = default)
    {
        // Activation needs the local mirror; without it only workspace management is available.
        if (_mirror is null)
            throw new InvalidOperationException("HostedWorkspaceMirror is not registered; workspace activation requires the local database services.");
        // Activation is a read-modify-write sequence over shared state (subscription + the mirror's
        // Clear/ApplySnapshot transaction). Serialize it so concurrent activations can't interleave
        // their snapshots into the mirror.
        await _activationGate.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            // Only authenticate when there is no identity yet. A stale token is handled by the 401
            // retry inside CallWithReauthAsync.
            if (!IsAuthenticated && !await AuthenticateAsync(ct).ConfigureAwait(false))
            {
                _logger.LogWarning("[HostedWorkspace] Cannot activate {WorkspaceId}: not elevated", workspaceId);
                return false;
            }

            // Fetch the snapshot FIRST and only commit (subscribe + mirror switch) after it resolves, so
            // a failed/slow snapshot RPC can't leave a dangling subscription on the wrong seq or reset
            // the mirror/asset-cache to a workspace whose data never arrived.
            HostedSnapshotDto snapshot;
            try
            {
                snapshot = await CallWithReauthAsync<HostedSnapshotDto>(
                    "hosteddata.get_snapshot", workspaceId, ct).ConfigureAwait(false);
            }
            catch (RpcException ax) when (ax.Code == 404)
            {
                // The remembered workspace no longer exists server-side (deleted elsewhere). Stop
                // trying to resume it — leaving the pending id set would mean retrying a vanished
                // workspace on every reconnect.
                _logger.LogWarning(
                    "[HostedWorkspace] Activate {WorkspaceId} aborted: workspace not found (404) — clearing the persisted focus",
                    workspaceId);
                // The persisted marker is cleared along with the pending id, so a restart doesn't
                // stage the vanished workspace again. The currently active workspace, if any, is
                // left untouched.
                _pendingReactivationWorkspaceId = null;
                SetActiveWorkspaceMarker(null);
                return false;
            }
            catch (Exception aex)
            {
                // The snapshot fetch failed (transient network / timeout). Log and return false
                // rather than letting the raw RPC exception propagate.
                _logger.LogWarning(aex, "[HostedWorkspace] Activate {WorkspaceId} failed: snapshot fetch failed", workspaceId);
                return false;
            }

            // The mirror events are hooked lazily, once, on the first activation that gets this
            // far. Dispose unhooks them only if this flag is set.
            if (!_snapshotRequiredHooked)
            {
                _mirror.SnapshotRequired += OnMirrorSnapshotRequired;
                _mirror.CatchUpRequired += OnMirrorCatchUpRequired;
                _snapshotRequiredHooked = true;
            }

            // The old stream is closed before _activeWorkspaceId changes. Otherwise changes for
            // the previous workspace could reach ApplyChange after the new snapshot lands.
            await DisposeSubscriptionAsync().ConfigureAwait(false);

            _activeWorkspaceId = workspaceId;
            // Scope the downloaded-asset cache to this workspace.
            _assetCache?.SetActiveWorkspace(workspaceId);
            // Persist the selection so a restart comes back to this workspace.
            SetActiveWorkspaceMarker(workspaceId);
            // Warm from the on-disk cache when available, so reactivation switches instantly. It
            // completes before ApplySnapshot's write transaction.
            if (_cache is not null)
                await _cache.BeginAsync(workspaceId).ConfigureAwait(false);

            // ApplySnapshot must come before SubscribeFromAsync. The stream starts at
            // snapshot.WorkspaceSeq, so changes after that seq are applied on top of the snapshot
            // and nothing in between is lost.
            _mirror.ApplySnapshot(snapshot);
            try
            {
                await SubscribeFromAsync(workspaceId, snapshot.WorkspaceSeq, ct).ConfigureAwait(false);
            }
            catch (Exception sex)
            {
                // Activation succeeded (snapshot applied to the mirror); the live subscription will
                // (re)open on the next reconnect. Don't fail activation over a transient subscribe error.
                _logger.LogWarning(sex, "[HostedWorkspace] Activate {WorkspaceId}: live subscribe failed; resuming on reconnect", workspaceId);
            }
            // The pending id is cleared even if the subscribe failed. Reconnect then takes the
            // _activeWorkspaceId path and resubscribes from the mirror's seq.
            _pendingReactivationWorkspaceId = null;
            _logger.LogInformation("[HostedWorkspace] Activated workspace {WorkspaceId} at seq {Seq}",
                workspaceId, snapshot.WorkspaceSeq);
            // Raised while _activationGate is still held. Handlers that call Activate or
            // Deactivate on this instance and wait for the result would deadlock.
            ActiveWorkspaceChanged?.Invoke(workspaceId);
            return true;
        }
        finally
        {
            _activationGate.Release();
        }
    }

    /// <summary>Returns to an unmirrored session (change stream closed, persisted marker cleared).</summary>
    public async Task DeactivateWorkspaceAsync()
    {
        await _activationGate.WaitAsync().ConfigureAwait(false);
        try
        {
            // Also cancel any pending resume so a later reconnect doesn't re-activate the workspace.
            _pendingReactivationWorkspaceId = null;
            _activeWorkspaceId = null;
            _assetCache?.SetActiveWorkspace(null);
            SetActiveWorkspaceMarker(null);
            await DisposeSubscriptionAsync().ConfigureAwait(false);
            // Closes the on-disk cache session opened by BeginAsync during activation. It runs
            // after the subscription is gone, so no change can still arrive for it.
            if (_cache is not null) await _cache.EndAsync().ConfigureAwait(false);
            // Also raised while holding the gate; the same rule against re-entering from handlers
            // applies.
            ActiveWorkspaceChanged?.Invoke(null);
        }
        finally
        {
            _activationGate.Release();
        }
    }

    private void SetActiveWorkspaceMarker(string? workspaceId)
    {
        try
        {
            // Persisting the marker is best effort. A write failure must not abort activation or
            // deactivation, so it is only logged.
            this._modeConfig?.SetActiveWorkspace(workspaceId);
        }
        catch (Exception ex)
        {
            this._logger.LogDebug(ex, "[HostedWorkspace] Failed to persist hosted-mode marker ({WorkspaceId})", workspaceId);
        }
    }

    // =================== Contract RPC wrappers ===================
    // Each wrapper re-authenticates once on token expiry.

    // -------- Teams --------

    public Task<HostedMutationResultDto> CreateTeamAsync(HostedTeamCommandDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedteam.create_team", new CreateTeam_Args { Command = command }, ct);
    public Task<HostedMutationResultDto> UpdateTeamAsync(HostedTeamCommandDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedteam.update_team", new UpdateTeam_Args { Command = command }, ct);
    public Task<HostedMutationResultDto> DeleteTeamAsync(HostedTeamDeleteArgsDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedteam.delete_team", new DeleteTeam_Args { Command = command }, ct);

    // -------- Matches --------

    public Task<HostedMutationResultDto> CreateMatchAsync(HostedMatchCommandDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedmatch.create_match", new CreateMatch_Args { Command = command }, ct);
    public Task<HostedMutationResultDto> UpdateMatchAsync(HostedMatchCommandDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedmatch.update_match", new UpdateMatch_Args { Command = command }, ct);
    public Task<HostedMutationResultDto> DeleteMatchAsync(HostedMatchDeleteArgsDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedmatch.delete_match", new DeleteMatch_Args { Command = command }, ct);
    public Task<HostedMutationResultDto> SetMatchActiveAsync(HostedMatchActivateDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedmatch.set_match_active", new SetMatchActive_Args { Command = command }, ct);

    // -------- Seasons --------

    public Task<HostedSeasonListDto> ListSeasonsAsync(string workspaceId, CancellationToken ct = default)
        => CallWithReauthAsync<HostedSeasonListDto>("hostedseason.list_seasons", workspaceId, ct);
    public Task<HostedMutationResultDto> CreateSeasonAsync(HostedSeasonCommandDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedseason.create_season", new CreateSeason_Args { Command = command }, ct);
    public Task<HostedMutationResultDto> UpdateSeasonAsync(HostedSeasonCommandDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedseason.update_season", new UpdateSeason_Args { Command = command }, ct);
    public Task<HostedMutationResultDto> DeleteSeasonAsync(HostedSeasonDeleteArgsDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedseason.delete_season", new DeleteSeason_Args { Command = command }, ct);
    public Task<HostedMutationResultDto> SetSeasonActiveAsync(HostedSeasonActivateDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedseason.set_season_active", new SetSeasonActive_Args { Command = command }, ct);
    public Task<HostedTeamSeasonScoreListDto> ListTeamSeasonScoresAsync(string workspaceId, CancellationToken ct = default)
        => CallWithReauthAsync<HostedTeamSeasonScoreListDto>("hostedseason.list_team_season_scores", workspaceId, ct);
    public Task<HostedMutationResultDto> SetTeamSeasonScoreAsync(HostedTeamSeasonScoreCommandDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedseason.set_team_season_score", new SetTeamSeasonScore_Args { Command = command }, ct);

    // -------- Members --------

    public Task<HostedMemberListDto> ListMembersAsync(string workspaceId, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMemberListDto>("hostedmember.list_members", workspaceId, ct);
    public Task<HostedMutationResultDto> CreateMemberAsync(HostedMemberCommandDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedmember.create_member", new CreateMember_Args { Command = command }, ct);
    public Task<HostedMutationResultDto> UpdateMemberAsync(HostedMemberCommandDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedmember.update_member", new UpdateMember_Args { Command = command }, ct);
    public Task<HostedMutationResultDto> DeleteMemberAsync(HostedMemberDeleteArgsDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedmember.delete_member", new DeleteMember_Args { Command = command }, ct);
    public Task<HostedReconcileResultDto> ReconcilePlayerAsync(HostedReconcilePlayerDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedReconcileResultDto>("hostedmember.reconcile_player", new ReconcilePlayer_Args { Command = command }, ct);
    public Task<HostedMutationResultDto> DedupeRosterAsync(HostedDedupeRosterDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedmember.dedupe_roster", new DedupeRoster_Args { Command = command }, ct);

    // -------- Games --------

    public Task<HostedGameListDto> ListGamesAsync(string workspaceId, CancellationToken ct = default)
        => CallWithReauthAsync<HostedGameListDto>("hostedgame.list_games", workspaceId, ct);
    public Task<HostedMutationResultDto> SetGameWinnerAsync(HostedGameWinnerDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedgame.set_game_winner", new SetGameWinner_Args { Command = command }, ct);
    public Task<HostedMutationResultDto> SwapGameSidesAsync(HostedGameSidesDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedgame.swap_game_sides", new SwapGameSides_Args { Command = command }, ct);
    public Task<HostedMutationResultDto> UpdateGameAsync(HostedGameUpdateDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedgame.update_game", new UpdateGame_Args { Command = command }, ct);
    public Task<HostedMutationResultDto> SetGameActiveAsync(HostedGameActivateDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedgame.set_game_active", new SetGameActive_Args { Command = command }, ct);

    // -------- Draft --------

    public Task<HostedDraftEventListDto> ListDraftEventsAsync(string workspaceId, CancellationToken ct = default)
        => CallWithReauthAsync<HostedDraftEventListDto>("hosteddraft.list_draft_events", workspaceId, ct);
    public Task<HostedMutationResultDto> RecordDraftEventAsync(HostedRecordDraftEventDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hosteddraft.record_draft_event", new RecordDraftEvent_Args { Command = command }, ct);
    public Task<HostedMutationResultDto> ClearDraftAsync(HostedClearDraftDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hosteddraft.clear_draft", new ClearDraft_Args { Command = command }, ct);

    // -------- Post game --------

    public Task<HostedPostGameListDto> ListPostGamesAsync(string workspaceId, CancellationToken ct = default)
        => CallWithReauthAsync<HostedPostGameListDto>("hostedpostgame.list_post_games", workspaceId, ct);
    public Task<HostedMutationResultDto> StorePostGameAsync(HostedStorePostGameDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedpostgame.store_post_game", new StorePostGame_Args { Command = command }, ct);
    public Task<HostedMutationResultDto> ClearPostGameAsync(HostedClearPostGameDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedMutationResultDto>("hostedpostgame.clear_post_game", new ClearPostGame_Args { Command = command }, ct);

    // -------- Capture leases --------

    public Task<HostedLeaseDto> AcquireCaptureLeaseAsync(HostedLeaseAcquireDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedLeaseDto>("hostedlease.acquire_lease", new AcquireLease_Args { Command = command }, ct);
    public Task<HostedLeaseDto> HeartbeatCaptureLeaseAsync(HostedLeaseHeartbeatDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedLeaseDto>("hostedlease.heartbeat", new Heartbeat_Args { Command = command }, ct);
    public Task<HostedLeaseDto> ReleaseCaptureLeaseAsync(HostedLeaseReleaseDto command, CancellationToken ct = default)
        => CallWithReauthAsync<HostedLeaseDto>("hostedlease.release_lease", new ReleaseLease_Args { Command = command }, ct);

    // =================== Change stream ===================

    private async Task SubscribeFromAsync(string workspaceId, long sinceSeq, CancellationToken ct)
    {
        // Uses 503 to match the server's "unavailable" code, so callers can handle "not connected"
        // and "hosted data disabled" the same way.
        var client = _hub.RpcClient ?? throw new RpcException(503,
            "Not connected to the Broadcast Server");
        var subscription = await client.SubscribeAsync<HostedChangeDto>(
            "hosteddata.subscribe_changes",
            new SubscribeChanges_Args
            {
                Args = new HostedSubscribeArgsDto { WorkspaceId = workspaceId, SinceSeq = sinceSeq }
            },
            ct).ConfigureAwait(false);
        // Handlers are attached only after SubscribeAsync returns. Callers hold _activationGate,
        // so _changeSubscription is replaced only under the gate, and DisposeSubscriptionAsync
        // detaches these same handlers.
        subscription.EventReceived += OnWorkspaceChange;
        subscription.Error += OnSubscriptionError;
        _changeSubscription = subscription;
    }

    /// <summary>
    /// Runs on the subscription's event thread without taking _activationGate. Ordering against
    /// ApplySnapshot relies on the old subscription being disposed first.
    /// </summary>
    private void OnWorkspaceChange(HostedChangeDto change) => _mirror?.ApplyChange(change);

    private void OnSubscriptionError(RpcException ex)
    {
        _logger.LogWarning("[HostedWorkspace] Change subscription error {Code}: {Message}; re-bootstrapping",
            ex.Code, ex.Message);
        // Fire and forget: the error callback must not block. ReBootstrapAsync logs its own
        // failures and waits on the gate itself.
        _ = ReBootstrapAsync();
    }

    private void OnMirrorSnapshotRequired(object? sender, EventArgs e) => _ = ReBootstrapAsync();

    /// <summary>
    /// Catch-up only reopens the stream from LastAppliedSeq. A full snapshot is reserved for
    /// SnapshotRequired, because the local data can still be continued.
    /// </summary>
    private void OnMirrorCatchUpRequired(object? sender, EventArgs e) => _ = ResubscribeActiveWorkspaceAsync();

    /// <summary>
    /// Recovery when the change stream or the local mirror loses anchor (snapshot required or a stream
    /// error): fetch a fresh snapshot, apply it to the mirror, and resubscribe from its seq.
    /// </summary>
    private async Task ReBootstrapAsync()
    {
        // This check happens before waiting on the gate. The id is read again once the gate is
        // held, because a deactivation may have run in between.
        if (_activeWorkspaceId is null || _mirror is null) return;
        var workspaceGone = false;
        await _activationGate.WaitAsync().ConfigureAwait(false);
        try
        {
            // If a deactivation won the gate first, this is null, and the snapshot call below
            // fails and is only logged.
            var workspaceId = _activeWorkspaceId;
            await DisposeSubscriptionAsync().ConfigureAwait(false);
            try
            {
                // CancellationToken.None is used because recovery is started from event handlers
                // that have no caller token. A hung RPC therefore holds the gate until the client
                // gives up.
                var snapshot = await CallWithReauthAsync<HostedSnapshotDto>(
                    "hosteddata.get_snapshot", workspaceId, CancellationToken.None).ConfigureAwait(false);
                _mirror.ApplySnapshot(snapshot);
                await SubscribeFromAsync(workspaceId, snapshot.WorkspaceSeq, CancellationToken.None).ConfigureAwait(false);
                _logger.LogInformation("[HostedWorkspace] Re-bootstrapped workspace {WorkspaceId} at seq {Seq}",
                    workspaceId, snapshot.WorkspaceSeq);
            }
            catch (RpcException ex) when (ex.Code == 404)
            {
                // The active workspace vanished server-side (deleted remotely). Retrying would only
                // 404 again forever — return to local mode OUTSIDE the gate (DeactivateWorkspaceAsync
                // takes it again), which also clears the hosted-mode marker.
                _logger.LogWarning("[HostedWorkspace] Active workspace {WorkspaceId} is gone (404 on re-bootstrap) — it was deleted remotely; returning to local mode", workspaceId);
                workspaceGone = true;
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[HostedWorkspace] Re-bootstrap failed");
        }
        finally
        {
            _activationGate.Release();
        }
        // Deactivation runs only after the gate is released. SemaphoreSlim is not reentrant, so
        // calling it inside the try would deadlock.
        if (workspaceGone)
        {
            await DeactivateWorkspaceAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Reopens the change subscription from the mirror's last applied seq (after a connection drop or
    /// when the mirror asks to catch up).
    /// </summary>
    private async Task ResubscribeActiveWorkspaceAsync()
    {
        if (_activeWorkspaceId is null || _mirror is null) return;
        // Under the activation gate: a resume that captured a pre-ApplySnapshot seq subscribing after
        // a concurrent ApplySnapshot advanced the mirror would rewind that seq.
        await _activationGate.WaitAsync().ConfigureAwait(false);
        try
        {
            var workspaceId = _activeWorkspaceId;
            await DisposeSubscriptionAsync().ConfigureAwait(false);
            // Resumes from the seq the mirror last applied, so changes missed while disconnected
            // are replayed instead of taking a new snapshot. Failures here propagate: the
            // reconnect path logs them, and the catch-up event path discards them.
            await SubscribeFromAsync(workspaceId, _mirror.LastAppliedSeq, CancellationToken.None).ConfigureAwait(false);
        }
        finally
        {
            _activationGate.Release();
        }
    }

    private async Task DisposeSubscriptionAsync()
    {
        // The field is cleared before the await, so a second dispose call, such as from Dispose,
        // sees null and doesn't dispose the same subscription twice.
        var subscription = _changeSubscription;
        _changeSubscription = null;
        if (subscription is not null)
        {
            // The handlers are detached before disposal so late events from the closing stream
            // don't reach the mirror or trigger another re-bootstrap.
            subscription.EventReceived -= OnWorkspaceChange;
            subscription.Error -= OnSubscriptionError;
            try
            {
                await subscription.DisposeAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "[HostedWorkspace] Error disposing change subscription");
            }
        }
    }

    // =================== Plumbing ===================

    /// <summary>Invokes an RPC, re-authenticating once if the token has gone stale (401).</summary>
    private async Task<T> CallWithReauthAsync<T>(string method, object? args, CancellationToken ct)
    {
        var client = _hub.RpcClient ?? throw new RpcException(503,
            "Not connected to the Broadcast Server");
        try
        {
            return await client.CallAsync<T>(method, args, ct).ConfigureAwait(false);
        }
        catch (RpcException ex) when (ex.Code == 401)
        {
            // Only one retry: if re-authentication fails, the original 401 is rethrown. A second
            // 401 on the retry propagates unchanged.
            if (!await AuthenticateAsync(ct).ConfigureAwait(false))
                throw;
            // The retry uses the client captured before the first call. If the connection was
            // replaced in between, this call goes to the old client.
            return await client.CallAsync<T>(method, args, ct).ConfigureAwait(false);
        }
    }

    private void ScheduleReauth(System.DateTimeOffset expiresAt)
    {
        // Refresh well before expiry.
        var delay = expiresAt - System.DateTimeOffset.UtcNow - System.TimeSpan.FromSeconds(60);
        // A 5-second floor covers tokens that are already expired or within 65 s of expiry, where
        // the delay would be negative or tiny. For example, 30 s left gives 30 − 60 = −30 s,
        // raised to 5 s.
        if (delay < System.TimeSpan.FromSeconds(5))
            delay = System.TimeSpan.FromSeconds(5);
        // The timer is one-shot (infinite period). Each successful AuthenticateAsync schedules the
        // next refresh from the new expiry.
        _reauthTimer.Change(delay, System.Threading.Timeout.InfiniteTimeSpan);
    }

    private void SetIdentity(HostedWorkspaceIdentity? identity)
    {
        var previous = _identity;
        _identity = identity;
        if (identity is null)
        {
            // Stop refreshing while unelevated. Otherwise the timer would keep calling
            // AuthenticateAsync on a disconnected or guest session.
            _reauthTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }
        // Equals is used so an identical re-authentication doesn't raise IdentityChanged.
        // Subscribers only see real transitions, including to and from null.
        if (!Equals(previous, identity))
        {
            IdentityChanged?.Invoke(identity);
        }
    }

    public void Dispose()
    {
        if (_snapshotRequiredHooked && _mirror is not null)
        {
            _mirror.SnapshotRequired -= OnMirrorSnapshotRequired;
            _mirror.CatchUpRequired -= OnMirrorCatchUpRequired;
            _snapshotRequiredHooked = false;
        }
        // Not awaited: Dispose is synchronous, so the subscription closes in the background while
        // the timer and gates are disposed right after.
        _ = DisposeSubscriptionAsync();
        _reauthTimer.Dispose();
        _authGate.Dispose();
        _activationGate.Dispose();
    }
}
