using MiviDex.Common.Config;
using MiviDex.Rpc;
using MiviDex.Rpc.Client;
using MiviDex.Web.Rpc;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services;

public class HubConnectionService : IHostedService, IAsyncDisposable, IBroadcastRpcConnection {
    private readonly ServerConnectionConfig _config;
    private readonly ILogger<HubConnectionService> _logger;
    private RpcClient? _rpcClient;
    private readonly object _lock = new();
    // Connect attempts are deduplicated: several independent flows (startup AutoConnect,
    // GetStatus polling, the Connect API) all call ConnectAsync.
    private readonly object _connectingLock = new();
    private Task? _connectingTask;
    private volatile RpcClient? _currentClient;
    private string _lastError = "";
    private readonly object _stateLock = new();
    private BroadcastConnectionState _state = BroadcastConnectionState.Disconnected;

    // Set only around an intentional dispose/disconnect so the Disconnected event it
    // raises isn't mistaken for losing an established connection.
    private volatile bool _deliberateDisconnect;

    public RpcClient? RpcClient {
        get {
            lock (_lock) return _rpcClient;
        }
    }

    /// <summary>
    /// Read without the lock; false while the adopted client is still connecting.
    /// </summary>
    public bool IsConnected => _rpcClient?.IsConnected ?? false;

    public BroadcastConnectionState State {
        get {
            lock (_stateLock) {
                // IsConnected is authoritative over a stale Connected state.
                if (_state == BroadcastConnectionState.Connected && _rpcClient?.IsConnected != true) {
                    return BroadcastConnectionState.Reconnecting;
                }
                return _state;
            }
        }
    }

    public string LastError {
        get {
            lock (_stateLock) return _lastError;
        }
    }

    public event Action<RpcClient>? RpcClientCreated;

    public HubConnectionService(ServerConnectionConfig config, ILogger<HubConnectionService> logger) {
        _config = config;
        _logger = logger;
    }

    public Task StartAsync(CancellationToken cancellationToken) {
        if (_config.AutoConnect && !string.IsNullOrWhiteSpace(_config.ServerUrl)) {
            // Connect in the background — awaiting it inline would block service startup until
            // the websocket handshake completed (or failed).
            _ = Observe(ConnectAsync(_config.ServerUrl, cancellationToken));
        }
        return Task.CompletedTask;
    }

    /// <summary>Swallows a task's exception so fire-and-forget callers never see an unobserved fault.</summary>
    private static async Task Observe(Task task) {
        try { await task.ConfigureAwait(false); } catch { }
    }

    /// <summary>
    /// Describes a connection failure as the underlying exception message (e.g. unreachable host,
    /// refused connection, DNS failure) rather than a blanket "invalid URL" guess.
    /// </summary>
    private static string DescribeError(Exception ex, string url) {
        var root = ex;
        while (root.InnerException != null) root = root.InnerException;
        return $"{url}: {root.Message}";
    }

    private void SetState(BroadcastConnectionState state, string error = "") {
        lock (_stateLock) {
            _state = state;
            _lastError = error;
        }
    }

    public Task StopAsync(CancellationToken cancellationToken) => DisconnectAsync();

    /// <summary>
    /// Callers during an in-flight attempt share its task even if they asked for a different URL.
    /// </summary>
    public Task ConnectAsync(string url, CancellationToken ct = default) {
        lock (_connectingLock) {
            if (_connectingTask != null && !_connectingTask.IsCompleted) {
                _logger.LogInformation("[HubConn] Connection already in progress, joining existing attempt for {Url}", url);
                return _connectingTask;
            }
            // Compared against the URL last connected to, which the handshake stores in LastServerUrl.
            if (IsConnected && _config.LastServerUrl == url) {
                _logger.LogInformation("[HubConn] Already connected to {Url}", url);
                return Task.CompletedTask;
            }
        }

        // RunContinuationsAsynchronously keeps awaiters of the shared task from running inline on
        // the thread that completes it, possibly while holding internal state.
        var tcs = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        lock (_connectingLock) {
            // Re-check: another caller may have started an attempt while we held no lock above.
            if (_connectingTask != null && !_connectingTask.IsCompleted) return _connectingTask;
            _connectingTask = tcs.Task;
        }

        _ = Observe(RunConnectAsync(url, tcs, ct));
        return tcs.Task;
    }

    /// <summary>
    /// The connection attempt body, always driven on a background task so callers (startup,
    /// polling, API) never hold a websocket handshake open for its whole duration. Guarantees
    /// the shared <see cref="ConnectAsync"/> task is completed or faulted.
    /// </summary>
    private async Task RunConnectAsync(string url, TaskCompletionSource tcs, CancellationToken ct) {
        try {
            await ConnectInternalAsync(url, tcs, ct);
        } catch (Exception ex) {
            // Last-resort safety net: a faulted handshake must never escape unobserved.
            _logger.LogError(ex, "[HubConn] Unexpected failure while connecting to {Url}", url);
            SetState(BroadcastConnectionState.Unreachable, DescribeError(ex, url));
            tcs.TrySetException(ex);
        } finally {
            // Never leave the shared attempt hanging.
            tcs.TrySetException(new InvalidOperationException($"Connect to {url} did not complete"));
            // Cleared only after tcs is settled, so a new ConnectAsync cannot start while a joiner
            // could still receive this attempt.
            lock (_connectingLock) _connectingTask = null;
        }
    }

    private async Task ConnectInternalAsync(string url, TaskCompletionSource tcs, CancellationToken ct) {
        _logger.LogInformation("[HubConn] Connecting to Broadcast Server at {Url}...", url);
        var options = new RpcClientOptions {
            Url = url,
            AutoReconnect = true,
            MaxReconnectAttempts = 0,
            UseExponentialBackoff = true
        };

        var client = new RpcClient(options, new HybridRpcSerializerProvider());
        // Marks this client as current before any event can fire, so the handlers below accept its
        // events and ignore older clients.
        _currentClient = client;
        SetState(BroadcastConnectionState.Connecting);
        // Raised before connecting so subscribers can attach to the client ahead of the handshake;
        // it fires even if the connect later fails.
        RpcClientCreated?.Invoke(client);

        client.Connected += () => {
            _logger.LogInformation("[HubConn] Connected to Broadcast Server at {Url}", url);
            if (ReferenceEquals(client, _currentClient)) SetState(BroadcastConnectionState.Connected);
        };
        client.Disconnected += () => {
            _logger.LogWarning("[HubConn] Disconnected from Broadcast Server at {Url}", url);
            // Ignore an orphaned client's disconnect event (disposed old connection).
            if (!ReferenceEquals(client, _currentClient)) return;
            SetState(_deliberateDisconnect ? BroadcastConnectionState.Disconnected : BroadcastConnectionState.Reconnecting,
                _deliberateDisconnect ? "" : $"Lost connection to {url}");
        };
        client.Error += ex => _logger.LogError(ex, "[HubConn] Broadcast Server connection error for {Url}", url);

        // Replace any previously adopted client, disposing it in the background. Adopted before the
        // handshake: the Connected handlers, raised as it completes, read RpcClient.
        lock (_lock) {
            // Disposal of the old client is not awaited, so its Disconnected event may arrive
            // after the swap; the _currentClient check drops it.
            if (_rpcClient != null) _ = Observe(_rpcClient.DisposeAsync().AsTask());
            _rpcClient = client;
        }

        try {
            await client.ConnectAsync(url, ct);
            _logger.LogInformation("[HubConn] WebSocket connect completed for {Url}", url);
        } catch (Exception ex) {
            _logger.LogError(ex, "Failed to connect to Broadcast Server at {Url}", url);
            SetState(BroadcastConnectionState.Unreachable, DescribeError(ex, url));
            // A failed client is disposed in the background; it stays _currentClient, so its later
            // events still update state.
            _ = Observe(client.DisposeAsync().AsTask());
            tcs.TrySetException(ex);
            return;
        }

        SetState(BroadcastConnectionState.Connected);

        // The URL is persisted only after a successful handshake.
        _config.LastServerUrl = url;
        ConfigUtils.SaveConfig(_config);
        tcs.TrySetResult();
    }

    public async Task DisconnectAsync() {
        RpcClient? client;
        lock (_lock) {
            client = _rpcClient;
            _rpcClient = null;
        }

        // Set before disconnecting so the Disconnected event raised during DisconnectAsync reports
        // Disconnected instead of Reconnecting.
        _deliberateDisconnect = true;
        try {
            if (client != null) {
                await client.DisconnectAsync();
                await client.DisposeAsync();
                _logger.LogInformation("Disconnected from Broadcast Server");
            }
            // An intentional disconnect (logout) always wins over an in-flight connect's state.
            _currentClient = null;
            SetState(BroadcastConnectionState.Disconnected);
        } finally {
            _deliberateDisconnect = false;
        }
    }

    public async ValueTask DisposeAsync() {
        await DisconnectAsync();
        GC.SuppressFinalize(this);
    }
}
