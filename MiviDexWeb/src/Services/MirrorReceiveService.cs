/*
 * Subscribes to a hub room's mirror state stream as a follower and steers a local replay playback
 * endpoint to the host's clock. StartReceiving and StopReceiving serialize subscription changes
 * behind one semaphore and reset the shared MirrorSyncStatus. Each incoming event is validated and
 * recorded into that status for display. It is then applied to the endpoint as a time snap, a
 * pause or resume, a drift correction and a speed match. ForceResync reuses the last recorded host
 * state, pushed forward by the time since it arrived, to snap playback on demand;
 * MirrorSyncHostService writes the same status object, and every apply path is skipped while this
 * process is hosting.
 */
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Config;
using MiviDex.GameLib.Replay.Data;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Services
{
    public class MirrorReceiveService : FeatureGatedHostedService, IMirrorReceiveService
    {
        private readonly ILogger<MirrorReceiveService> _logger;
        private readonly HubConnectionService _hubConnection;
        private readonly MirrorSyncStatus _mirrorStatus;
        private readonly MirrorSyncConfig _config;
        private readonly IReplayPlaybackEndpoint? _playbackEndpoint;
        /// <summary>
        /// Guards _subscription: StartReceiving and StopReceiving take it, and the Core methods
        /// assume it is already held, so a start cannot interleave with a stop or with another
        /// start.
        /// </summary>
        private readonly SemaphoreSlim _subscriptionLock = new(1, 1);

        private RpcClientSubscription<GameMirrorStateDto>? _subscription;
        /// <summary>
        /// Set when a subscription starts so the first Running event is applied even with
        /// KeepSynced off; cleared once that state is applied or when receiving stops.
        /// </summary>
        private bool _pendingInitialSync;

        internal void ArmInitialSync() => _pendingInitialSync = true;
        /// <summary>
        /// Environment.TickCount64 at the last accepted in-game event; ForceResync uses its age to
        /// extrapolate, and zero means no event yet.
        /// </summary>
        private long _lastReceiveTicks;

        public MirrorReceiveService(
            ILogger<MirrorReceiveService> logger,
            HubConnectionService hubConnection,
            CredentialsConfig credentials,
            MirrorSyncStatus mirrorStatus,
            MirrorSyncConfig config,
            IReplayPlaybackEndpoint? playbackEndpoint = null)
            : base(logger, credentials, NordeTecIPC.LeagueBroadcast.Commands.Feature.LeagueStatus)
        {
            _logger = logger;
            _hubConnection = hubConnection;
            _mirrorStatus = mirrorStatus;
            _config = config;
            _playbackEndpoint = playbackEndpoint;
        }

        /// <summary>
        /// Nothing starts here; receiving begins only when a caller invokes StartReceiving with a
        /// room name.
        /// </summary>
        protected override Task OnFeatureAvailableAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        protected override async Task OnFeatureRevokedAsync(CancellationToken cancellationToken)
        {
            // Goes through the locked path so revocation cannot race a start in progress.
            await StopReceiving();
        }

        public async Task<bool> StartReceiving(string roomName)
        {
            await _subscriptionLock.WaitAsync();
            try
            {
                return await StartReceivingCore(roomName);
            }
            finally
            {
                _subscriptionLock.Release();
            }
        }

        private async Task<bool> StartReceivingCore(string roomName)
        {
            // Returns false without touching the current subscription when the hub client is
            // missing or disconnected.
            var client = _hubConnection.RpcClient;
            if (client == null || !client.IsConnected)
            {
                _logger.LogWarning("MirrorReceiveService: Cannot start receiving, not connected");
                return false;
            }

            // Stop any existing subscription first
            await StopReceivingCore();

            // The old subscription is already torn down here, so if SubscribeAsync throws, the
            // service is left stopped with IsReceiving false rather than still on the previous
            // room.
            try
            {
                _subscription = await client.SubscribeAsync<GameMirrorStateDto>(
                    "game.subscribe_mirror_state",
                    roomName);

                _subscription.EventReceived += OnMirrorStateEvent;
                _subscription.Error += OnSubscriptionError;

                // Arming must follow the stop above, because StopReceivingCore clears this flag.
                ArmInitialSync();
                _mirrorStatus.IsReceiving = true;
                _mirrorStatus.CurrentRoomName = roomName;

                _logger.LogInformation(
                    "MirrorReceiveService: Subscribed to mirror state for room {RoomName}", roomName);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "MirrorReceiveService: Failed to subscribe to mirror state for room {RoomName}", roomName);
                return false;
            }
        }

        public async Task StopReceiving()
        {
            await _subscriptionLock.WaitAsync();
            try
            {
                await StopReceivingCore();
            }
            finally
            {
                _subscriptionLock.Release();
            }
        }

        private async Task StopReceivingCore()
        {
            // Status is reset before disposal. The handlers are detached before DisposeAsync so
            // the old subscription no longer calls into this service. With no subscription, only
            // the status fields are reset.
            _mirrorStatus.IsReceiving = false;
            _pendingInitialSync = false;
            _mirrorStatus.ClearGameTime();

            if (_subscription != null)
            {
                _subscription.EventReceived -= OnMirrorStateEvent;
                _subscription.Error -= OnSubscriptionError;
                await _subscription.DisposeAsync();
                _subscription = null;
            }
        }

        private void OnSubscriptionError(RpcException ex)
        {
            // Errors are only logged; the subscription is kept and IsReceiving is left as it was.
            _logger.LogWarning(ex, "MirrorReceiveService: Mirror state subscription error");
        }

        public bool ForceResync()
        {
            // Returns false for a host, which uses ForceBroadcast instead, or when no subscription
            // is active.
            if (_mirrorStatus.IsHosting || !_mirrorStatus.IsReceiving)
            {
                return false;
            }

            // Needs an in-game host, an endpoint and a recorded LastGameTime, which
            // OnMirrorStateEvent sets and ClearGameTime nulls.
            if (!_mirrorStatus.IsHostInGame || _playbackEndpoint == null || _mirrorStatus.LastGameTime is not { } gameTime)
            {
                _logger.LogInformation("MirrorReceiveService: ForceResync skipped — no playback endpoint or no host state yet");
                return false;
            }

            float hostSpeed = _mirrorStatus.LastPlaybackSpeed;
            // Extrapolates from the last received state by its age. With gameTime 120, TimeOffset
            // 0.5, speed 2 and a state 2000 ms old, the target is 120 + 0.5 + 2 × 2 = 124.5. Ages
            // above 30000 ms drop to 0, so an old state snaps to its own time plus the offset.
            double ageMs = _lastReceiveTicks > 0
                ? Math.Max(0, Environment.TickCount64 - _lastReceiveTicks)
                : 0;
            if (ageMs > 30000) ageMs = 0; // stale extrapolation basis — best-effort fallback
            // Speeds at or below 0.001 count as paused, the same threshold used in
            // OnMirrorStateEvent and on the host side.
            bool hostPaused = hostSpeed <= 0.001f;
            float target = gameTime + (float)_config.TimeOffset + (hostPaused ? 0 : (float)(ageMs / 1000.0) * hostSpeed);

            // Time and Paused are always written. Speed is written only while playing and when it
            // differs by more than 0.001, so a paused host leaves the local speed unchanged.
            _playbackEndpoint.Time = target;
            _playbackEndpoint.Paused = hostPaused;
            if (!hostPaused && Math.Abs(hostSpeed - _playbackEndpoint.Speed) > 0.001f)
            {
                _playbackEndpoint.Speed = hostSpeed;
            }

            _logger.LogInformation("MirrorReceiveService: Force re-sync to {Time} (hostPaused={Paused})", target, hostPaused);
            return true;
        }

        /// <summary>
        /// Both fields feed arithmetic that reaches the endpoint, so NaN or infinity in either one
        /// rejects the whole state.
        /// </summary>
        public static bool HasFiniteValues(GameMirrorStateDto state)
            => float.IsFinite(state.GameTime) && float.IsFinite(state.PlaybackSpeed);

        /// <summary>
        /// Runs for each subscription event and does not check IsReceiving. Exceptions from the
        /// endpoint are caught and logged, so they do not propagate to the subscription that raised
        /// the event.
        /// </summary>
        internal void OnMirrorStateEvent(GameMirrorStateDto state)
        {
            // Host doesn't apply received mirror state
            if (_mirrorStatus.IsHosting)
            {
                return;
            }

            // Defensive guard: a NaN/infinite clock would poison the endpoint and thrash playback.
            if (!HasFiniteValues(state))
            {
                _logger.LogWarning("MirrorReceiveService: Dropping mirror state with non-finite values (gameTime={GameTime}, speed={Speed})",
                    state.GameTime, state.PlaybackSpeed);
                return;
            }

            if (!_mirrorStatus.IsHostInGame)
            {
                // A state that arrives while the host is not in game wipes the displayed time
                // instead of recording it, and nothing reaches the endpoint.
                _mirrorStatus.ClearGameTime();
                return;
            }

            // LastUpdateUtc is the local arrival time in Unix milliseconds, not the sender's
            // UtcTimestamp; _lastReceiveTicks uses the monotonic tick count for age arithmetic.
            ulong utcNow = (ulong)DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            _lastReceiveTicks = Environment.TickCount64;

            // Update status for UI display
            _mirrorStatus.LastGameTime = state.GameTime;
            _mirrorStatus.LastPlaybackSpeed = state.PlaybackSpeed;
            _mirrorStatus.LastGameState = state.GameState;
            _mirrorStatus.LastUpdateUtc = utcNow;

            // Extrapolate forward by the measured one-way latency so the follower lands on the host's
            // current time rather than its time at send. At speed 0 (paused) no advance; an unknown
            // latency (null) contributes none either.
            float speed = state.PlaybackSpeed;
            // Example: GameTime 300, TimeOffset 0, speed 1.5 and latency 80 ms give 300 + 0.08 ×
            // 1.5 = 300.12.
            double latency = _mirrorStatus.LatencyMs ?? 0;
            float extrapolation = speed <= 0.001f ? 0 : (float)(latency / 1000.0) * speed;
            float targetTime = state.GameTime + (float)_config.TimeOffset + extrapolation;

            if (_playbackEndpoint == null)
            {
                _logger.LogTrace("MirrorReceiveService: No playback endpoint, received state gameTime={GameTime}", state.GameTime);
                return;
            }

            // Apply to the replay playback endpoint
            try
            {
                // GameState arrives as a byte and is cast; any value other than Running or
                // Finished falls to the default branch.
                switch ((MirrorGameState)state.GameState)
                {
                    case MirrorGameState.Running:
                        // Observation is always on; application is gated by the keep-synced
                        // feature ("peek" mode = Show state only, no playback sync).
                        if (!_config.KeepSynced && !_pendingInitialSync)
                        {
                            _logger.LogTrace("MirrorReceiveService: Keep-synced off, observing host state only (gameTime={GameTime})", state.GameTime);
                            break;
                        }
                        // Consumed by the first applied Running state, so after that only
                        // KeepSynced lets further states through.
                        _pendingInitialSync = false;

                        bool paused = state.PlaybackSpeed <= 0.001f;

                        if (paused)
                        {
                            // Host is paused - snap to the received position and stop
                            _playbackEndpoint.Time = targetTime;
                            if (!_playbackEndpoint.Paused)
                            {
                                _playbackEndpoint.Paused = true;
                                _logger.LogDebug("MirrorReceiveService: Pausing at {Time}", targetTime);
                            }
                        }
                        else
                        {
                            // Host is playing
                            if (_playbackEndpoint.Paused)
                            {
                                // Transitioning from paused to playing - snap to position first, THEN resume
                                _playbackEndpoint.Time = targetTime;
                                _playbackEndpoint.Paused = false;
                                _logger.LogDebug("MirrorReceiveService: Resuming at {Time}", targetTime);
                            }
                            else
                            {
                                // Already playing — correct drift beyond a quarter second
                                float drift = Math.Abs(_playbackEndpoint.Time - targetTime);
                                // Example: endpoint at 300.10 and target 300.40 gives a drift of
                                // 0.30, which snaps; a drift of 0.20 is left alone and only the
                                // speed is matched.
                                if (drift > 0.25f)
                                {
                                    _playbackEndpoint.Time = targetTime;
                                    _logger.LogDebug("MirrorReceiveService: Drift correction at {Time} (drift={Drift}s)", targetTime, drift);
                                }
                            }

                            // Match the host's playback speed
                            if (Math.Abs(state.PlaybackSpeed - _playbackEndpoint.Speed) > 0.001f)
                            {
                                _playbackEndpoint.Speed = state.PlaybackSpeed;
                            }
                        }

                        break;

                    case MirrorGameState.Finished:
                        // Clears the values just written above, so a finished game leaves no host
                        // time for the display or ForceResync; the endpoint is not touched.
                        _mirrorStatus.ClearGameTime();
                        _logger.LogDebug("MirrorReceiveService: Game finished");
                        break;

                    default:
                        // PreGame / Unknown — nothing to sync
                        _logger.LogTrace("MirrorReceiveService: Ignoring pre-game state {GameState}", state.GameState);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, with the status fields already updated for this state.
                _logger.LogError(ex,
                    "MirrorReceiveService: Failed to apply mirror state (gameTime={GameTime})", state.GameTime);
            }
        }
    }
}
