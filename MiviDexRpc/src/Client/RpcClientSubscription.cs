/*
 * Buffers serialized event payloads for one subscription and hands them, deserialized, to
 * EventReceived handlers on a single background consumer task that starts when the first handler
 * is added. Enqueue writes to a bounded channel: the State lane keeps only the two newest
 * payloads, while other lanes hold up to 2048 and report overflow through Error and
 * DroppedEventCount. DispatchRaw skips the queue and calls handlers directly. DisposeAsync stops
 * intake, ends the consumer and unsubscribes through the client if it still held the registration.
 */
using System.Runtime.InteropServices;
using System.Threading.Channels;

namespace MiviDex.Rpc.Client;

public class RpcClientSubscription<T> : IAsyncDisposable
{
    private readonly RpcClient _client;
    private readonly IRpcSerializerProvider _serializer;
    private readonly Type _eventType;
    private readonly CancellationTokenSource _cts = new();
    private readonly Channel<byte[]> _events;
    private readonly RpcLane _lane;

    private string _channel = "";
    private Task? _consumer;
    private int _consumerStarted;
    private Guid _registrationId;
    private bool _disposed;
    private long _droppedCount;
    private Action<T>? _eventReceived;

    public event Action<T>? EventReceived
    {
        add
        {
            // The consumer is started only when the handler list goes from empty to non-empty;
            // removing every handler later leaves the running consumer in place.
            var wasEmpty = _eventReceived is null;
            _eventReceived += value;
            if (wasEmpty) EnsureConsumer();
        }
        remove => _eventReceived -= value;
    }

    public event Action<RpcException>? Error;

    public string Channel => _channel;

    public long DroppedEventCount => Interlocked.Read(ref _droppedCount);

    internal RpcClientSubscription(RpcClient client, IRpcSerializerProvider serializer, Type eventType, RpcLane lane)
    {
        _client = client;
        _serializer = serializer;
        _eventType = eventType;
        _lane = lane;

        // With DropOldest, TryWrite succeeds while the channel is open, so the State lane never
        // counts drops. With Wait, TryWrite returns false when 2048 payloads are queued instead of
        // blocking the caller.
        _events = lane == RpcLane.State
            ? System.Threading.Channels.Channel.CreateBounded<byte[]>(new BoundedChannelOptions(2) { FullMode = BoundedChannelFullMode.DropOldest, SingleReader = true })
            : System.Threading.Channels.Channel.CreateBounded<byte[]>(new BoundedChannelOptions(2048) { FullMode = BoundedChannelFullMode.Wait, SingleReader = true });
    }

    internal RpcLane Lane => _lane;

    internal void AttachChannel(string channel)
    {
        _channel = channel;
    }

    internal void AttachRegistration(Guid registrationId)
    {
        _registrationId = registrationId;
    }

    internal void Enqueue(byte[] payload)
    {
        if (_disposed) return;

        if (_lane == RpcLane.State)
        {
            _events.Writer.TryWrite(payload);
        }
        else if (!_events.Writer.TryWrite(payload))
        {
            Interlocked.Increment(ref _droppedCount);
            var error = RpcError.LaneOverflow(_channel);
            Error?.Invoke(new RpcException(error.Code, error.Message));
        }
    }

    private void EnsureConsumer()
    {
        // Exchange makes the start happen once even if handlers are added from several threads at
        // the same time.
        if (Interlocked.Exchange(ref _consumerStarted, 1) != 0) return;
        _consumer = Task.Run(() => ConsumeAsync(_cts.Token));
    }

    private async Task ConsumeAsync(CancellationToken ct)
    {
        try
        {
            await foreach (var payload in _events.Reader.ReadAllAsync(ct))
            {
                if (_disposed) break;

                try
                {
                    var evt = (T)_serializer.Deserialize(_eventType, payload);
                    // Payloads that arrive after all handlers are removed are still read and
                    // deserialized, then discarded.
                    if (_eventReceived is null) continue;
                    _eventReceived(evt);
                }
                catch (Exception ex)
                {
                    // Deserialization and handler failures are both reported as a 500 error, and
                    // the loop goes on to the next payload.
                    Error?.Invoke(new RpcException(500, $"Event handler failed: {ex.Message}"));
                }
            }
        }
        catch (OperationCanceledException) { }
        catch (ChannelClosedException) { }
    }

    internal void DispatchRaw(T evt)
    {
        if (_disposed) return;
        _eventReceived?.Invoke(evt);
    }

    public async ValueTask DisposeAsync()
    {
        if (_disposed) return;
        _disposed = true;
        // Completing the writer ends ReadAllAsync once the queue drains, and cancelling also stops
        // a read that is still waiting.
        _events.Writer.TryComplete();
        _cts.Cancel();
        // The client call is made only when this subscription's registration was actually removed.
        // Unsubscribe failures are swallowed so that disposal still completes.
        if (_client.TryRemoveSubscription(_channel, _registrationId))
        {
            try { await _client.UnsubscribeAsync(_channel); } catch { }
        }
        _cts.Dispose();
    }
}
