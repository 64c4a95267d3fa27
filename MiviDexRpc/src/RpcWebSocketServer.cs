using System.Collections.Concurrent;
using System.Net;
using System.Net.WebSockets;
using Microsoft.AspNetCore.Http;
using Serilog;

namespace MiviDex.Rpc;

/// <summary>
/// Lightweight WebSocket server that handles incoming RPC requests and dispatches
/// them to registered handlers via RpcRouter.
/// </summary>
public class RpcWebSocketServer
{
    private static readonly ILogger Logger = Log.ForContext<RpcWebSocketServer>();
    private const int ReceiveBufferSize = 4096;
    // Largest message a connection that is not authenticated may send; its anonymous calls are small.
    private const int MaxUnauthenticatedMessageSize = 1024 * 1024;
    private static readonly TimeSpan KeepAliveInterval = TimeSpan.FromSeconds(15);
    private static readonly TimeSpan KeepAliveTimeout = TimeSpan.FromSeconds(20);

    private readonly RpcRouter _router;
    private readonly FlatBuffersRpcOptions _options;
    private readonly RpcPairingTokenStore _pairingTokens;
    private readonly ConcurrentDictionary<Guid, RpcConnectionState> _connections = new();
    // Dedupes "rejected origin" warnings per Origin value for the life of the
    // process. The rejection itself still happens for every connection; only the
    // log line is lowered to debug after the first occurrence per value.
    private readonly ConcurrentDictionary<string, byte> _warnedRejectedOrigins = new(
        StringComparer.OrdinalIgnoreCase);

    /// <summary>Reserved RPC method name that removes a pub/sub subscription.</summary>
    internal const string UnsubscribeMethod = "unsubscribe";

    public RpcWebSocketServer(RpcRouter router, FlatBuffersRpcOptions options, RpcPairingTokenStore pairingTokens)
    {
        _router = router;
        _options = options;
        _pairingTokens = pairingTokens;
    }

    /// <summary>
    /// Called when a WebSocket connection closes, after the connection has been removed
    /// and its subscriptions dropped.
    /// </summary>
    public Func<Guid, Task>? OnConnectionClosed { get; set; }

    /// <summary>True while the RPC session is still open. Publishers poll this to exit promptly when the UI disconnects.</summary>
    public bool IsConnectionActive(Guid connectionId) => _connections.ContainsKey(connectionId);

    /// <summary>Snapshot of currently open RPC session IDs (for broadcasting local push events).</summary>
    public IReadOnlyCollection<Guid> GetActiveConnectionIds() => _connections.Keys.ToList();

    /// <summary>Accepts a WebSocket upgrade, decides its trust level and runs the connection until it closes.</summary>
    public async Task AcceptAsync(HttpContext context, string? clientId = null)
    {
        if (!context.WebSockets.IsWebSocketRequest)
        {
            context.Response.StatusCode = 400;
            return;
        }

        string origin = context.Request.Headers.Origin.ToString();
        // Connection-trust categories, all decided before the WebSocket accept:
        //
        //   paired                a valid Bearer pairing token was supplied; the
        //                         connection is authenticated as the paired client.
        //   anonymousBrowserPeer  an Origin-stamped cross-origin request from an
        //                         allowlisted origin.
        //   ownOriginBrowserPeer  an Origin-stamped browser request from the host's own
        //                         UI.
        //   loopback              a client over loopback without a browser
        //                         Origin.
        bool anonymousBrowserPeer = false;
        bool ownOriginBrowserPeer = false;
        string? pairedClientId = null;
        if (clientId is null)
        {
            string? token = GetBearerToken(context.Request);
            if (token is not null)
            {
                pairedClientId = _pairingTokens.Validate(token);
                if (pairedClientId is null)
                {
                    Logger.Warning(
                        "RPC WebSocket upgrade rejected: invalid pairing token (origin: {Origin})",
                        origin.Length > 0 ? origin : "none");
                    context.Response.StatusCode = 401;
                    return;
                }
            }
        }

        if (pairedClientId is null && origin.Length > 0)
        {
            if (IsOwnOrigin(origin, context.Request))
            {
                ownOriginBrowserPeer = true;
            }
            else if (_options.AllowedBrowserOrigins.Contains(origin))
            {
                anonymousBrowserPeer = true;
            }
            else
            {
                // Log at warning level only the first time per value to keep the log readable.
                if (_warnedRejectedOrigins.TryAdd(origin, 0))
                {
                    Logger.Warning("RPC WebSocket upgrade rejected: origin {Origin} is not allowlisted", origin);
                }
                else
                {
                    Logger.Debug("RPC WebSocket upgrade rejected: origin {Origin} is not allowlisted", origin);
                }

                context.Response.StatusCode = 403;
                return;
            }
        }

        WebSocket socket = await context.WebSockets.AcceptWebSocketAsync(new WebSocketAcceptContext
        {
            KeepAliveInterval = KeepAliveInterval,
            KeepAliveTimeout = KeepAliveTimeout,
        });

        Guid connectionId = Guid.NewGuid();
        var state = new RpcConnectionState(_options.SendBufferSize);
        IPAddress? remoteIp = context.Connection.RemoteIpAddress;
        // A loopback RemoteIp that is not an Origin-stamped browser peer
        // is trusted without an auth frame.
        bool isTrustedNative = !anonymousBrowserPeer
            && !ownOriginBrowserPeer
            && remoteIp is not null
            && IPAddress.IsLoopback(remoteIp);

        if (pairedClientId is not null)
        {
            state.SetAuthenticated(pairedClientId);
        }
        else if (isTrustedNative)
        {
            state.SetAuthenticated("local");
        }
        else if (ownOriginBrowserPeer && _options.TrustSameHostOriginPeers)
        {
            state.SetAuthenticated("lan");
        }
        else if (!anonymousBrowserPeer && clientId is not null)
        {
            state.SetAuthenticated(clientId);
        }

        _connections[connectionId] = state;
        Logger.Information("RPC WebSocket connection {ConnectionId} accepted", connectionId);

        try
        {
            Task receiveTask = ReceiveLoopAsync(socket, connectionId, state);
            Task sendTask = SendLoopAsync(socket, connectionId, state);
            Task dispatchLoop = SequentialDispatchLoopAsync(connectionId, state);

            await Task.WhenAny(receiveTask, sendTask, dispatchLoop);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "RPC WebSocket connection {ConnectionId} error", connectionId);
        }
        finally
        {
            _connections.TryRemove(connectionId, out RpcConnectionState? _);
            state.CloseRequests();
            state.Send.Complete();
            _router.Unsubscribe(connectionId);

            if (OnConnectionClosed is not null)
            {
                try { await OnConnectionClosed(connectionId); }
                catch (Exception cbEx) { Logger.Error(cbEx, "Error in OnConnectionClosed callback for {ConnectionId}", connectionId); }
            }

            if (socket.State == WebSocketState.Open)
            {
                try
                {
                    await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Connection closed", CancellationToken.None);
                }
                catch
                {
                    // Socket may already be closed or aborted.
                }
            }

            Logger.Information("RPC WebSocket connection {ConnectionId} closed", connectionId);
        }
    }

    // True when the Origin is the host's own UI URL: a loopback origin on any port,
    // or the request's Host header with the matching port, over either scheme.
    private static bool IsOwnOrigin(string origin, HttpRequest request)
    {
        if (!Uri.TryCreate(origin, UriKind.Absolute, out Uri? uri))
        {
            return false;
        }

        // Loopback origins count as the host UI's own origin regardless of port;
        // other hosts keep strict port matching.
        if (uri.IsLoopback)
        {
            return true;
        }

        int hostPort = request.Host.Port
            ?? (request.IsHttps ? 443 : 80);
        return string.Equals(request.Host.Host, uri.Host, StringComparison.OrdinalIgnoreCase)
            && hostPort == uri.Port;
    }

    private static string? GetBearerToken(HttpRequest request)
    {
        string authorization = request.Headers.Authorization.ToString();
        if (!authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        return authorization.Substring("Bearer ".Length);
    }

    /// <summary>
    /// Elevate an existing connection to "authenticated" scope after initial connect.
    /// </summary>
    public bool TryAuthenticateConnection(Guid connectionId, string clientId)
    {
        if (!_connections.TryGetValue(connectionId, out RpcConnectionState? state))
        {
            return false;
        }

        state.SetAuthenticated(clientId);
        Logger.Information("RPC connection {ConnectionId} elevated to authenticated scope as {ClientId}", connectionId, clientId);
        return true;
    }

    /// <summary>De-elevate all connections belonging to a client (after token revocation/reboot).</summary>
    public int DeauthenticateClient(string clientId)
    {
        int count = 0;
        foreach ((_, RpcConnectionState state) in _connections)
        {
            if (state.IsAuthenticated && state.ClientId == clientId)
            {
                state.ClearAuthentication();
                count++;
            }
        }

        if (count > 0)
        {
            Logger.Information("De-elevated {Count} RPC connection(s) for client {ClientId}", count, clientId);
        }

        return count;
    }

    private async Task ReceiveLoopAsync(WebSocket socket, Guid connectionId, RpcConnectionState state)
    {
        byte[] buffer = new byte[ReceiveBufferSize];
        using var messageBuffer = new MemoryStream();

        while (socket.State == WebSocketState.Open)
        {
            ValueWebSocketReceiveResult result;
            try
            {
                result = await socket.ReceiveAsync(buffer.AsMemory(), CancellationToken.None);
            }
            catch (WebSocketException)
            {
                // Covers ConnectionClosedPrematurely for browsers that close
                // without a proper close frame (tab close, extension reload).
                return;
            }
            catch (OperationCanceledException)
            {
                return;
            }

            if (result.MessageType == WebSocketMessageType.Close)
            {
                break;
            }

            // Most RPC frames arrive in a single WebSocket message. Copy that
            // straight from the receive buffer and only use MemoryStream for
            // the fragmented-message case.
            if (result.EndOfMessage && messageBuffer.Length == 0)
            {
                if (result.Count > 0)
                {
                    byte[] frame = new byte[result.Count];
                    Buffer.BlockCopy(buffer, 0, frame, 0, result.Count);
                    await DispatchFrameAsync(connectionId, state, frame);
                }

                continue;
            }

            if (!state.IsAuthenticated && messageBuffer.Length + result.Count > MaxUnauthenticatedMessageSize)
            {
                await socket.CloseOutputAsync(WebSocketCloseStatus.MessageTooBig, "Message too big", CancellationToken.None);
                return;
            }

            messageBuffer.Write(buffer, 0, result.Count);

            if (result.EndOfMessage)
            {
                byte[] frame = messageBuffer.ToArray();
                messageBuffer.SetLength(0);
                if (frame.Length > 0)
                {
                    await DispatchFrameAsync(connectionId, state, frame);
                }
            }
        }
    }

    private async ValueTask DispatchFrameAsync(Guid connectionId, RpcConnectionState state, byte[] frame)
    {
        RpcEnvelope envelope;
        ReadOnlyMemory<byte> payload;
        try
        {
            (envelope, payload) = RpcEnvelope.Parse(frame);
        }
        catch (Exception ex)
        {
            Logger.Warning(ex, "RPC connection {ConnectionId} sent invalid envelope", connectionId);
            await SendErrorAsync(state, 0, 400, "Invalid envelope format");
            return;
        }

        if (envelope.Kind != EnvelopeKind.Request)
        {
            Logger.Warning(
                "RPC connection {ConnectionId} sent non-request frame (kind={Kind})",
                connectionId,
                envelope.Kind);
            return;
        }

        bool concurrent = _router.GetDispatch(envelope.Method) == RpcDispatch.Concurrent;

        if (concurrent)
        {
            // Run in its own task off the per-connection receive loop so slow
            // handlers never hold up request acceptance. The send queue remains
            // the only outbound path.
            _ = Task.Run(() => HandleRequestAsync(connectionId, state, envelope, payload))
                .ContinueWith(
                    t => Logger.Error(t.Exception, "Concurrent RPC handler faulted unexpectedly"),
                    TaskContinuationOptions.OnlyOnFaulted);
        }
        else
        {
            await state.EnqueueRequestAsync(envelope, payload);
        }
    }

    private async Task SequentialDispatchLoopAsync(Guid connectionId, RpcConnectionState state)
    {
        try
        {
            while (await state.Requests.Reader.WaitToReadAsync())
            {
                while (state.Requests.Reader.TryRead(out PendingRequest pending))
                {
                    if (state.RequestsClosed)
                    {
                        return;
                    }

                    await HandleRequestAsync(
                        connectionId,
                        state,
                        pending.Envelope,
                        pending.Payload);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "RPC sequential dispatch loop for connection {ConnectionId} faulted unexpectedly",
                connectionId);
        }
    }

    private async Task HandleRequestAsync(Guid connectionId, RpcConnectionState state, RpcEnvelope envelope, ReadOnlyMemory<byte> payload)
    {
        uint id = envelope.Id ?? 0;
        string method = envelope.Method;

        // pub/sub unsubscribe: handled as distinct verb, not routed through the handler registry.
        if (method == UnsubscribeMethod)
        {
            string subId = payload.Length > 0
                ? System.Text.Encoding.UTF8.GetString(payload.Span)
                : "";
            _router.Unsubscribe(connectionId, subId);
            byte[] ack = RpcEnvelope.Response(id).Serialize();
            await WriteToChannelAsync(state, ack);
            return;
        }

        // Enforce authentication at dispatch time so unauthenticated peers cannot
        // invoke protected methods even though they can open the WebSocket.
        if (_router.RequiresAuth(method) && !state.IsAuthenticated)
        {
            await SendErrorAsync(state, id, 401, "Not authenticated");
            return;
        }

        try
        {
            // Set per-request context so handlers can enforce scope without
            // needing access to RpcConnectionState.
            RpcContext.Set(connectionId, state.ClientId);

            // Pub/sub subscription methods get a dedicated dispatch path that
            // receives the connection id and state; the result string is sent
            // back as the response payload. Other methods follow the standard
            // request/response path.
            RpcInvokeResult invokeResult;
            if (_router.IsSubscription(method))
            {
                string resultFingerprintJson = await _router.SubscribeAsync(method, payload, connectionId, state);
                byte[] resultPayload = System.Text.Encoding.UTF8.GetBytes(resultFingerprintJson);
                byte[] resultFrame = BuildFrame(RpcEnvelope.Response(id), resultPayload);
                await WriteToChannelAsync(state, resultFrame);
                return;
            }
            else
            {
                invokeResult = await _router.InvokeAsync(method, payload);
            }

            try
            {
                RpcEnvelope response = RpcEnvelope.Response(id);
                byte[] frame;
                if (invokeResult.HasResult && invokeResult.Result.Length > 0)
                {
                    frame = BuildFrame(response, invokeResult.Result.Span);
                }
                else
                {
                    frame = response.Serialize();
                }

                await WriteToChannelAsync(state, frame);
            }
            finally
            {
                invokeResult.Dispose();
            }
        }
        catch (RpcException ex)
        {
            await SendErrorAsync(state, id, ex.Code, ex.Message);
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "RPC method {Method} threw unexpected exception", method);
            await SendErrorAsync(state, id, 500, $"Internal server error: {ex.Message}");
        }
        finally
        {
            RpcContext.Clear();
        }
    }

    private static byte[] BuildFrame(RpcEnvelope envelope, ReadOnlySpan<byte> payload)
    {
        Span<byte> headersBuffer = stackalloc byte[envelope.GetSerializedLength()];
        int headersLength = envelope.Serialize(headersBuffer);
        byte[] frame = new byte[headersLength + payload.Length];
        headersBuffer[..headersLength].CopyTo(frame);
        payload.CopyTo(frame.AsSpan(headersLength));
        return frame;
    }

    private static async ValueTask SendErrorAsync(RpcConnectionState state, uint id, int code, string message)
    {
        byte[] errorPayload = new RpcError { Id = id, Code = code, Message = message }.Serialize();
        byte[] frame = BuildFrame(RpcEnvelope.Error(id), errorPayload);
        await WriteToChannelAsync(state, frame);
    }

    private static async ValueTask WriteToChannelAsync(RpcConnectionState state, byte[] frame)
    {
        await state.Send.EnqueueControlAsync(frame, CancellationToken.None);
    }

    private static async Task SendLoopAsync(WebSocket socket, Guid connectionId, RpcConnectionState state)
    {
        try
        {
            await state.Send.RunAsync(async frame =>
            {
                if (socket.State != WebSocketState.Open)
                {
                    throw new OperationCanceledException();
                }

                ValueTask sendTask = socket.SendAsync(
                    frame.AsMemory(),
                    WebSocketMessageType.Binary,
                    endOfMessage: true,
                    CancellationToken.None);
                if (!sendTask.IsCompletedSuccessfully)
                {
                    await sendTask;
                }
            }, CancellationToken.None);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            Logger.Error(ex, "RPC send loop error for connection {ConnectionId}", connectionId);
        }
    }
}
