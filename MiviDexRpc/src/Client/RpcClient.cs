using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using Serilog;

namespace MiviDex.Rpc.Client;

/// <summary>
/// Client side of the envelope protocol that <see cref="RpcWebSocketServer"/> speaks: requests go
/// out as Request envelopes and are matched to their Response or Error by id; a subscription's
/// reply carries its channel name, and Event envelopes on that channel are handed to the
/// <see cref="RpcClientSubscription{T}"/> that asked for it. Subscriptions die with the connection.
/// </summary>
public class RpcClient : IAsyncDisposable
{
    private static readonly ILogger Logger = Log.ForContext<RpcClient>();
    private const int ReceiveBufferSize = 4096;
    private static readonly TimeSpan CloseTimeout = TimeSpan.FromSeconds(5);
    private static readonly TimeSpan BaseReconnectDelay = TimeSpan.FromSeconds(1);
    private static readonly TimeSpan MaxReconnectDelay = TimeSpan.FromSeconds(30);

    private readonly RpcClientOptions _options;
    private readonly IRpcSerializerProvider _serializer;
    private readonly ConcurrentDictionary<uint, PendingCall> _pending = new();
    private readonly ConcurrentDictionary<string, SubscriptionEntry> _subscriptions = new();
    /// <summary>
    /// The server starts a subscription's events before it sends the reply that names its channel,
    /// and they travel on another lane, so they can arrive first. While a subscribe is pending,
    /// events of a channel not yet known wait here for the reply.
    /// </summary>
    private readonly ConcurrentDictionary<string, ConcurrentQueue<byte[]>> _earlyEvents = new();
    private int _pendingSubscribes;

    private Connection? _connection;
    private string _url;
    private int _nextId;
    private volatile bool _closing;
    private bool _disposed;

    public RpcClient(RpcClientOptions options, IRpcSerializerProvider serializer)
    {
        _options = options;
        _serializer = serializer;
        _url = options.Url;
    }

    /// <summary>Raised each time a connection opens, the first and every reconnect.</summary>
    public event Action? Connected;

    /// <summary>Raised each time a connection ends, whether on purpose or not.</summary>
    public event Action? Disconnected;

    public event Action<Exception>? Error;

    public bool IsConnected => _connection is { Closed: false } connection
        && connection.Socket.State == WebSocketState.Open;

    public async Task ConnectAsync(string url, CancellationToken ct = default)
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        _url = url;
        _closing = false;
        await OpenAsync(ct);
    }

    public Task CallRawAsync(string method, byte[] payload, CancellationToken ct = default)
        => RequestAsync(method, payload, RpcLaneRegistry.GetSendLane(method), null, ct);

    public async Task<T> CallRawAsync<T>(string method, byte[] payload, CancellationToken ct = default)
        => Decode<T>(await RequestAsync(method, payload, RpcLaneRegistry.GetSendLane(method), null, ct));

    public async Task CallAsync(string method, object args, CancellationToken ct = default)
    {
        using var buffer = _serializer.Serialize(args);
        await RequestAsync(method, buffer.Memory, RpcLaneRegistry.GetSendLane(method), null, ct);
    }

    public async Task<T> CallAsync<T>(string method, object? args, CancellationToken ct = default)
    {
        // A method without arguments (such as workspace.list) is called with null: an empty payload.
        if (args is null) return await CallRawAsync<T>(method, [], ct);
        using var buffer = _serializer.Serialize(args);
        return Decode<T>(await RequestAsync(method, buffer.Memory, RpcLaneRegistry.GetSendLane(method), null, ct));
    }

    /// <summary>
    /// Subscribes to a server event stream. The subscription is registered under its channel as the
    /// reply is read, before any event of that channel can be read after it.
    /// </summary>
    public async Task<RpcClientSubscription<T>> SubscribeAsync<T>(string method, object args, CancellationToken ct = default)
    {
        var subscription = new RpcClientSubscription<T>(this, _serializer, typeof(T), RpcLaneRegistry.GetSubscriptionLane(method));
        var registrationId = Guid.NewGuid();
        using var buffer = _serializer.Serialize(args);
        Interlocked.Increment(ref _pendingSubscribes);
        try
        {
            // The subscribe request itself always travels on the control lane, whatever lane its
            // events use, because its reply must not be coalesced away.
            await RequestAsync(method, buffer.Memory, RpcLane.Control, reply =>
            {
                var channel = Encoding.UTF8.GetString(reply);
                subscription.AttachChannel(channel);
                subscription.AttachRegistration(registrationId);
                _subscriptions[channel] = new SubscriptionEntry(registrationId, subscription.Enqueue);
                if (_earlyEvents.TryRemove(channel, out var early))
                    foreach (var payload in early) subscription.Enqueue(payload);
            }, ct);
        }
        finally
        {
            if (Interlocked.Decrement(ref _pendingSubscribes) == 0) _earlyEvents.Clear();
        }
        return subscription;
    }

    public async Task DisconnectAsync()
    {
        _closing = true;
        var connection = Interlocked.Exchange(ref _connection, null);
        if (connection is null)
        {
            return;
        }

        // The send pipe is drained before the close frame, so the two never overlap on the socket.
        connection.Send.Complete();
        try { await connection.SendTask.WaitAsync(CloseTimeout); } catch { }
        try
        {
            if (connection.Socket.State == WebSocketState.Open)
            {
                await connection.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Client disconnect", CancellationToken.None)
                    .WaitAsync(CloseTimeout);
            }
        }
        catch { }

        try { await connection.Run.WaitAsync(CloseTimeout); } catch { }
        connection.Cts.Cancel();
        connection.Socket.Abort();
        connection.Socket.Dispose();
    }

    public async ValueTask DisposeAsync()
    {
        if (_disposed) return;
        _disposed = true;
        await DisconnectAsync();
        GC.SuppressFinalize(this);
    }

    internal bool TryRemoveSubscription(string channel, Guid registrationId)
    {
        // Only the registration that still owns the channel is removed; a newer subscription to the
        // same channel keeps it.
        return _subscriptions.TryGetValue(channel, out var entry)
            && entry.RegistrationId == registrationId
            && _subscriptions.TryRemove(new KeyValuePair<string, SubscriptionEntry>(channel, entry));
    }

    internal Task UnsubscribeAsync(string channel)
        => RequestAsync(RpcWebSocketServer.UnsubscribeMethod, Encoding.UTF8.GetBytes(channel), RpcLane.Control, null, CancellationToken.None);

    private async Task OpenAsync(CancellationToken ct)
    {
        var socket = new ClientWebSocket();
        try
        {
            await socket.ConnectAsync(new Uri(_url), ct);
        }
        catch
        {
            socket.Dispose();
            throw;
        }

        var connection = new Connection(socket);
        if (_closing)
        {
            socket.Abort();
            socket.Dispose();
            return;
        }

        _connection = connection;
        connection.Run = Task.Run(() => RunAsync(connection));
        Logger.Information("RPC client connected to {Url}", _url);
        Connected?.Invoke();
    }

    private async Task RunAsync(Connection connection)
    {
        connection.SendTask = connection.Send.RunAsync(
            frame => connection.Socket.SendAsync(frame.AsMemory(), WebSocketMessageType.Binary, true, connection.Cts.Token),
            connection.Cts.Token);

        try
        {
            await ReceiveLoopAsync(connection);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            if (!_closing)
            {
                Logger.Warning(ex, "RPC client connection to {Url} failed", _url);
                Error?.Invoke(ex);
            }
        }

        // Closed is set before the pending calls are failed, so a call racing this sees one or the
        // other and never waits forever.
        connection.Closed = true;
        connection.Send.Complete();
        foreach (var id in _pending.Keys)
        {
            if (_pending.TryRemove(id, out var call))
            {
                call.Completion.TrySetException(new RpcException(503, "Connection closed"));
            }
        }

        _subscriptions.Clear();
        Interlocked.CompareExchange(ref _connection, null, connection);
        Logger.Information("RPC client disconnected from {Url}", _url);
        Disconnected?.Invoke();

        if (!_closing && !_disposed && _options.AutoReconnect)
        {
            await ReconnectAsync();
        }
    }

    private async Task ReceiveLoopAsync(Connection connection)
    {
        var buffer = new byte[ReceiveBufferSize];
        using var message = new MemoryStream();
        var socket = connection.Socket;

        while (socket.State == WebSocketState.Open)
        {
            var result = await socket.ReceiveAsync(buffer.AsMemory(), connection.Cts.Token);
            if (result.MessageType == WebSocketMessageType.Close)
            {
                return;
            }

            message.Write(buffer, 0, result.Count);
            if (!result.EndOfMessage)
            {
                continue;
            }

            var frame = message.ToArray();
            message.SetLength(0);
            try
            {
                HandleFrame(frame);
            }
            catch (InvalidDataException ex)
            {
                Logger.Warning(ex, "RPC client received an invalid frame");
            }
        }
    }

    private void HandleFrame(byte[] frame)
    {
        var (envelope, payload) = RpcEnvelope.Parse(frame);
        switch (envelope.Kind)
        {
            case EnvelopeKind.Response:
                if (_pending.TryRemove(envelope.Id ?? 0, out var call))
                {
                    call.OnReply?.Invoke(payload);
                    call.Completion.TrySetResult(payload);
                }
                break;
            case EnvelopeKind.Error:
                var error = RpcError.Parse(payload);
                if (_pending.TryRemove(envelope.Id ?? 0, out var failed))
                {
                    failed.Completion.TrySetException(new RpcException(error.Code, error.Message));
                }
                break;
            case EnvelopeKind.Event:
                if (envelope.Channel is not null && _subscriptions.TryGetValue(envelope.Channel, out var entry))
                {
                    entry.Enqueue(payload);
                }
                else if (envelope.Channel is not null && Volatile.Read(ref _pendingSubscribes) > 0)
                {
                    _earlyEvents.GetOrAdd(envelope.Channel, _ => new ConcurrentQueue<byte[]>()).Enqueue(payload);
                }
                break;
        }
    }

    private async Task<byte[]> RequestAsync(string method, ReadOnlyMemory<byte> payload, RpcLane lane,
                                            Action<byte[]>? onReply, CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        var connection = _connection;
        if (connection is null || connection.Closed)
        {
            throw new RpcException(503, "Not connected");
        }

        var id = unchecked((uint)Interlocked.Increment(ref _nextId));
        var frame = BuildFrame(RpcEnvelope.Request(id, method), payload.Span);

        if (lane == RpcLane.State)
        {
            // Newest wins: an unsent call of the same method is replaced, so nothing waits on the
            // reply of a call that may never be sent.
            connection.Send.SetState(method, frame);
            return Array.Empty<byte>();
        }

        var call = new PendingCall(onReply);
        _pending[id] = call;
        if (connection.Closed && _pending.TryRemove(id, out _))
        {
            throw new RpcException(503, "Not connected");
        }

        using var registration = ct.Register(() =>
        {
            if (_pending.TryRemove(id, out var cancelled))
            {
                cancelled.Completion.TrySetCanceled(ct);
            }
        });

        if (lane == RpcLane.Ordered)
        {
            await connection.Send.EnqueueOrderedAsync(frame, ct);
        }
        else
        {
            await connection.Send.EnqueueControlAsync(frame, ct);
        }

        return await call.Completion.Task;
    }

    private T Decode<T>(byte[] reply)
    {
        // An empty reply is the server's "no body" answer.
        if (reply.Length == 0)
        {
            return default!;
        }

        return (T)_serializer.Deserialize(typeof(T), reply);
    }

    private async Task ReconnectAsync()
    {
        for (var attempt = 1;
             !_closing && (_options.MaxReconnectAttempts <= 0 || attempt <= _options.MaxReconnectAttempts);
             attempt++)
        {
            var delay = _options.UseExponentialBackoff
                ? TimeSpan.FromTicks(Math.Min(MaxReconnectDelay.Ticks, BaseReconnectDelay.Ticks << Math.Min(attempt - 1, 16)))
                : BaseReconnectDelay;
            await Task.Delay(delay);
            if (_closing || _disposed)
            {
                return;
            }

            try
            {
                await OpenAsync(CancellationToken.None);
                return;
            }
            catch (Exception ex)
            {
                Logger.Debug(ex, "RPC client reconnect attempt {Attempt} to {Url} failed", attempt, _url);
                Error?.Invoke(ex);
            }
        }
    }

    private static byte[] BuildFrame(RpcEnvelope envelope, ReadOnlySpan<byte> payload)
    {
        var headerLength = envelope.GetSerializedLength();
        var frame = new byte[headerLength + payload.Length];
        envelope.Serialize(frame);
        payload.CopyTo(frame.AsSpan(headerLength));
        return frame;
    }

    private sealed class Connection(ClientWebSocket socket)
    {
        public ClientWebSocket Socket { get; } = socket;
        public LaneSendPipe Send { get; } = new();
        public CancellationTokenSource Cts { get; } = new();
        public volatile bool Closed;
        public Task Run = Task.CompletedTask;
        public Task SendTask = Task.CompletedTask;
    }

    private sealed record PendingCall(Action<byte[]>? OnReply)
    {
        public TaskCompletionSource<byte[]> Completion { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
    }

    private sealed record SubscriptionEntry(Guid RegistrationId, Action<byte[]> Enqueue);
}
