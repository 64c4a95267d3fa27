/*
 * Holds the state of one connection: an outbound send pipe, a bounded queue of pending requests
 * with one reader and one writer, and the authentication status. Requests enter through
 * EnqueueRequestAsync, which waits while 256 are queued. CloseRequests sets a volatile flag and
 * completes the writer, so later enqueues are dropped without error. Authentication is set and
 * cleared separately from the queue.
 */
using System.Threading.Channels;

namespace MiviDex.Rpc;

public class RpcConnectionState
{
    private const int RequestQueueCapacity = 256;

    /// <summary>
    /// Volatile so a flag set by CloseRequests on one thread is seen by EnqueueRequestAsync on
    /// another without a lock.
    /// </summary>
    private volatile bool _requestsClosed;

    public RpcConnectionState(int sendBufferSize = 256)
    {
        Send = new LaneSendPipe(sendBufferSize, 2048);

        // FullMode Wait makes WriteAsync suspend the caller rather than drop a request once 256
        // are queued; SingleReader and SingleWriter mean only one consumer and one producer may
        // use the channel.
        Requests = Channel.CreateBounded<PendingRequest>(new BoundedChannelOptions(RequestQueueCapacity)
        {
            FullMode = BoundedChannelFullMode.Wait,
            SingleReader = true,
            SingleWriter = true
        });
    }

    public bool IsAuthenticated { get; private set; }
    public string? ClientId { get; private set; }

    internal LaneSendPipe Send { get; }

    internal Channel<PendingRequest> Requests { get; }

    internal bool RequestsClosed => _requestsClosed;

    internal async ValueTask EnqueueRequestAsync(RpcEnvelope envelope, ReadOnlyMemory<byte> payload)
    {
        // Once closed, requests are discarded without touching the channel.
        if (_requestsClosed)
            return;
        try
        {
            await Requests.Writer.WriteAsync(new PendingRequest(envelope, payload));
        }
        catch (ChannelClosedException)
        {
            // Teardown closed the queue between the flag check and the write;
            // the request is dropped.
        }
    }

    internal void CloseRequests()
    {
        // The flag is set before completing so new callers return early instead of reaching the
        // completed writer.
        _requestsClosed = true;
        // TryComplete does not throw on a second call; readers still drain items already queued
        // before the channel ends.
        Requests.Writer.TryComplete();
    }

    public void SetAuthenticated(string clientId)
    {
        IsAuthenticated = true;
        ClientId = clientId;
    }

    /// <summary>Revert to <see cref="IsAuthenticated"/> == false and forget the client id.</summary>
    public void ClearAuthentication()
    {
        IsAuthenticated = false;
        ClientId = null;
    }
}
