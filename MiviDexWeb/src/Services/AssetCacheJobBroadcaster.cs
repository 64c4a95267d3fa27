/*
 * Relays asset cache job progress to websocket clients: each snapshot change reported by the
 * CommunityDragon manager is broadcast to all clients, and each newly connected client is sent the
 * current snapshot directly so it starts with state instead of waiting for the next change. Both
 * handlers are wired up in the constructor, so relaying only happens once an instance exists.
 */
using MiviDex.Common.Http.WS;
using MiviDex.Common.CommunityDragon.V2;
using MiviDex.Web.Websocket.Messages.UI;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services;

public sealed class AssetCacheJobBroadcaster
{
    private readonly ILogger<AssetCacheJobBroadcaster> _logger;
    private readonly IWebComponentSocketServer _socketServer;
    private readonly CommunityDragonManagerV2 _cdManager;

    public AssetCacheJobBroadcaster(
        ILogger<AssetCacheJobBroadcaster> logger,
        IWebComponentSocketServer socketServer,
        CommunityDragonManagerV2 cdManager)
    {
        _logger = logger;
        _socketServer = socketServer;
        _cdManager = cdManager;

        _cdManager.JobSnapshotChanged += OnJobSnapshotChanged;
        _socketServer.ClientConnected += OnClientConnected;
        
        _logger.LogTrace("AssetCacheJobBroadcaster initialized");
    }

    private void OnJobSnapshotChanged(object? sender, CacheJobSnapshot snapshot)
    {
        _socketServer.BroadcastAsync(AssetCacheJobSnapshotMessage.FromSnapshot(snapshot));
        _logger.LogTrace("Asset cache job {JobId} broadcast at sequence {Sequence}", snapshot.JobId, snapshot.Sequence);
    }

    private void OnClientConnected(object? sender, ConnectionEventArgs e)
    {
        // An event without a connection has nowhere to send, so it is ignored.
        if (e.Connection == null) return;
        
        var snapshot = _cdManager.GetJobSnapshot();
        e.Connection.SendMessage(AssetCacheJobSnapshotMessage.FromSnapshot(snapshot));
    }
}
