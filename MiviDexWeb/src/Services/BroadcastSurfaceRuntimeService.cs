using MiviDex.Common.Http.WS;
using MiviDex.Common.Runtime;
using MiviDex.Web.Websocket;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services;

/// <summary>
/// Keeps the broadcast surfaces' sockets (/ws/pre, /ws/in, /ws/post) in line with the runtime
/// mode: new connections are refused while the mode is Inactive (see Startup), and the ones already
/// open are closed when the mode becomes Inactive. When the host stops, the socket servers close.
/// </summary>
public sealed class BroadcastSurfaceRuntimeService : IHostedService
{
    private readonly BroadcastRuntimeContext _context;
    private readonly IWebComponentSocketServer[] _surfaces;
    private readonly ILogger<BroadcastSurfaceRuntimeService> _logger;

    public BroadcastSurfaceRuntimeService(
        BroadcastRuntimeContext context,
        PreGameSocketServer preGame,
        InGameSocketServer inGame,
        PostGameSocketServer postGame,
        ILogger<BroadcastSurfaceRuntimeService> logger)
    {
        _context = context;
        _surfaces = [preGame, inGame, postGame];
        _logger = logger;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        _context.ModeChanged += OnModeChanged;
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _context.ModeChanged -= OnModeChanged;
        foreach (var surface in _surfaces)
        {
            surface.Close();
        }
        return Task.CompletedTask;
    }

    private void OnModeChanged(BroadcastRuntimeMode mode)
    {
        if (_context.AllowsBroadcastSurfaces)
        {
            return;
        }

        // Only the connections close; the servers stay up for when the surfaces are allowed again.
        var connections = _surfaces.SelectMany(s => s.GetConnectedClients()).ToList();
        _logger.LogInformation("Runtime mode {Mode} closes {Count} broadcast surface connection(s)", mode, connections.Count);
        foreach (var connection in connections)
        {
            _ = CloseAsync(connection);
        }
    }

    private async Task CloseAsync(WebsocketConnection connection)
    {
        try
        {
            await connection.CloseAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Closing a broadcast surface connection failed");
        }
    }
}
