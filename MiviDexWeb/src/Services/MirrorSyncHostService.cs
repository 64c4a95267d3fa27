/*
 * Publishes the local game's mirror state to the hub room this process hosts. When the gated
 * feature becomes available, it hooks three connector events and tries to start the connector's
 * mirror sync service, with another attempt on each GameStarted. Revocation unhooks those events,
 * resets the shared MirrorSyncStatus and stops that service with a two-second bound on the wait.
 * Each state tick must pass the hosting, in-game and room checks, a circuit breaker and a
 * single-flight flag. It is then sent over RPC only when it differs enough from the last
 * successful send or a heartbeat is due; ForceBroadcast clears that baseline so the next tick goes
 * out.
 */
using MiviDex.Common.Auth.Config;
using MiviDex.Rpc;
using MiviDex.Rpc.Contracts;

namespace MiviDex.Web.Services
{
    public class MirrorSyncHostService : FeatureGatedHostedService
    {
        private readonly ILogger<MirrorSyncHostService> _logger;
        private readonly HubConnectionService _hubConnection;
        private readonly MirrorSyncStatus _mirrorStatus;
        /// <summary>
        /// Last state sent successfully; null means the next eligible tick is sent unconditionally.
        /// Cleared on game end, on revocation and by ForceBroadcast.
        /// </summary>
        private Farsight.MirrorStateEventArgs? _lastSentState;
        /// <summary>
        /// Sender UtcTimestamp of that send, which starts the heartbeat window.
        /// </summary>
        private ulong _lastSendUtc;

        // Single-flight guard for mirror send RPCs.
        private int _sendInFlight;

        // Circuit breaker for mirror sends: after a few consecutive failures, stop hammering the
        // (likely dead) connection for a while instead of logging an error every state tick.
        private readonly ConsecutiveFailureBreaker _sendBreaker = new(
            8,
            TimeSpan.FromSeconds(30));

        public MirrorSyncHostService(
            ILogger<MirrorSyncHostService> logger,
            HubConnectionService hubConnection,
            CredentialsConfig credentials,
            MirrorSyncStatus mirrorStatus)
            : base(logger, credentials, NordeTecIPC.LeagueBroadcast.Commands.Feature.LeagueStatus)
        {
            _logger = logger;
            _hubConnection = hubConnection;
            _mirrorStatus = mirrorStatus;
        }

        protected override Task OnFeatureAvailableAsync(CancellationToken cancellationToken)
        {
            Farsight.LeagueConnector.MirrorStateReceived += OnMirrorStateReceived;
            Farsight.LeagueConnector.GameStarted += OnGameStarted;
            Farsight.LeagueConnector.GameEnded += OnGameEnded;
            // Fire-and-forget: failures are caught inside TryStartMirrorServiceAsync, and a
            // connector that is not ready yet gets another attempt whenever GameStarted fires.
            _ = TryStartMirrorServiceAsync();
            return Task.CompletedTask;
        }

        private async Task TryStartMirrorServiceAsync()
        {
            // Returns quietly while the connector is not ready; no retry is scheduled from here.
            if (!Farsight.LeagueConnector.IsReady)
            {
                return;
            }

            try
            {
                bool started = await Farsight.LeagueConnector.StartMirrorSyncService();
                if (!started)
                {
                    _logger.LogDebug("MirrorSyncHostService: lblib mirror service not started yet (no game?) — will retry on game start");
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "MirrorSyncHostService: Error starting lblib mirror service");
            }
        }

        private void OnGameStarted(object? sender, EventArgs e)
        {
            _ = TryStartMirrorServiceAsync();
        }

        private void OnGameEnded(object? sender, Farsight.NativeGameEndedEventArgs e)
        {
            // Clearing _lastSentState makes the first tick of the next game send at once.
            // IsHostInGame false stops OnMirrorStateReceived from sending until it is set again.
            _mirrorStatus.IsHostInGame = false;
            _mirrorStatus.ClearGameTime();
            _lastSentState = null;
        }

        /// <summary>
        /// Forces the next mirror state tick to be sent regardless of the dedup filter, so a
        /// re-hosting peer can latch onto the current state immediately instead of waiting up to
        /// 10s for the heartbeat rebroadcast.
        /// </summary>
        public void ForceBroadcast()
        {
            if (!_mirrorStatus.IsHosting)
            {
                return;
            }

            // With no baseline, isFirst is true on the next tick and all dedup comparisons are
            // skipped.
            _lastSentState = null;
            // An explicit re-sync should reach a peer even if its earlier failures tripped the breaker.
            _sendBreaker.RecordSuccess();
            _logger.LogInformation("MirrorSyncHostService: Forcing mirror state broadcast on next tick");
        }

        protected override async Task OnFeatureRevokedAsync(CancellationToken cancellationToken)
        {
            Farsight.LeagueConnector.MirrorStateReceived -= OnMirrorStateReceived;
            Farsight.LeagueConnector.GameStarted -= OnGameStarted;
            Farsight.LeagueConnector.GameEnded -= OnGameEnded;
            // Status is reset before the connection check, so revocation clears hosting state even
            // when the connector is disconnected.
            _mirrorStatus.IsHosting = false;
            _mirrorStatus.ActiveRoomNameForHost = null;
            _mirrorStatus.IsHostInGame = false;
            _mirrorStatus.ClearGameTime();
            _lastSentState = null;

            if (!Farsight.LeagueConnector.IsConnected())
            {
                return;
            }

            try
            {
                // The linked source adds a 2-second cap to the caller's token. WaitAsync only
                // abandons the wait and does not cancel StopMirrorSyncService itself. Cancellation
                // requested by the caller is swallowed, and other exceptions are logged as
                // warnings.
                using var stopCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                stopCts.CancelAfter(TimeSpan.FromSeconds(2));
                await Farsight.LeagueConnector.StopMirrorSyncService().WaitAsync(stopCts.Token);
            }
            catch (TimeoutException)
            {
                _logger.LogWarning("MirrorSyncHostService: Timed out waiting for MirrorSync to stop");
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "MirrorSyncHostService: Error stopping MirrorSync service");
            }
        }

        /// <summary>
        /// An async void event handler, so every exception must be caught here; the try covers the
        /// whole body.
        /// </summary>
        private async void OnMirrorStateReceived(object? sender, Farsight.MirrorStateEventArgs state)
        {
            // Records whether this call took the single-flight flag, so the finally only clears a
            // flag this call owns.
            bool acquired = false;
            try
            {
                var rpcClient = _hubConnection.RpcClient;
                if (rpcClient == null || !rpcClient.IsConnected)
                {
                    return;
                }

                // Only send if hosting
                if (!_mirrorStatus.IsHosting)
                {
                    return;
                }

                // Only send when the host is actively in a game.
                if (!_mirrorStatus.IsHostInGame)
                {
                    return;
                }

                string? roomName = _mirrorStatus.ActiveRoomNameForHost;
                if (string.IsNullOrEmpty(roomName))
                {
                    return;
                }

                // Drop overlapping sends rather than queuing them — the next tick will be fresher.
                if (_sendBreaker.IsSuspended(DateTimeOffset.UtcNow))
                {
                    return;
                }
                // The breaker is checked before the flag, so a suspended breaker drops ticks
                // without touching it. CompareExchange returns 1 when another send is still
                // running, and the tick is dropped.
                if (Interlocked.CompareExchange(ref _sendInFlight, 1, 0) == 1)
                {
                    return;
                }
                acquired = true;

                // State changes (GameState/PlaybackSpeed/major GameTime) always send and start a fresh
                // heartbeat window. Otherwise the dedup heartbeat sends only after 10s of silence so
                // an idle host stays alive without saturating the pipe.
                bool isFirst = _lastSentState == null;
                // Example: with a last sent GameTime of 100.0, a tick at 100.4 does not count as
                // changed but 100.6 does. With no change, a tick whose UtcTimestamp is more than
                // 10000 past the last send still goes out as a heartbeat.
                bool gameTimeChanged = !isFirst && Math.Abs(state.GameTime - _lastSentState!.GameTime) > 0.5f;
                bool speedChanged = !isFirst && Math.Abs(state.PlaybackSpeed - _lastSentState!.PlaybackSpeed) > 0.001f;
                bool stateChanged = !isFirst && state.GameState != _lastSentState!.GameState;
                bool heartbeatDue = !isFirst && (state.UtcTimestamp - _lastSendUtc) > 10000UL;

                bool shouldSend = isFirst || gameTimeChanged || speedChanged || stateChanged || heartbeatDue;

                if (!shouldSend)
                {
                    // Releases the flag early on the no-send path; the finally would also clear
                    // it, since acquired is true.
                    Interlocked.Exchange(ref _sendInFlight, 0);
                    return;
                }

                // SenderMemberId becomes an empty string when MemberId is not set.
                var dto = new GameMirrorStateDto
                {
                    RoomName = roomName,
                    SenderMemberId = _mirrorStatus.MemberId ?? string.Empty,
                    GameTime = state.GameTime,
                    PlaybackSpeed = state.PlaybackSpeed,
                    GameState = state.GameState,
                    UtcTimestamp = state.UtcTimestamp
                };

                await rpcClient.CallAsync("game.send_mirror_state", new SendMirrorStateArgs { State = dto });
                // Baseline and status are updated only after CallAsync completes. A failed send
                // keeps the previous baseline, so the next tick is compared against the last
                // success.
                _sendBreaker.RecordSuccess();

                _lastSentState = state;
                _lastSendUtc = state.UtcTimestamp;

                // Update status
                _mirrorStatus.LastGameTime = state.GameTime;
                _mirrorStatus.LastPlaybackSpeed = state.PlaybackSpeed;
                _mirrorStatus.LastGameState = state.GameState;
                _mirrorStatus.LastUpdateUtc = state.UtcTimestamp;
            }
            catch (Exception ex)
            {
                // A true result from RecordFailure is reported as the start of a 30-second
                // suspension; other failures are logged as errors.
                if (_sendBreaker.RecordFailure(DateTimeOffset.UtcNow))
                {
                    _logger.LogWarning(ex,
                        "MirrorSyncHostService: Suspending mirror state sends for 30s after repeated failures");
                }
                else
                {
                    _logger.LogError(ex, "MirrorSyncHostService: Error handling mirror state");
                }
            }
            finally
            {
                if (acquired)
                {
                    Interlocked.Exchange(ref _sendInFlight, 0);
                }
            }
        }
    }
}
