/*
 * Watches for entitlement loss and shuts down the features that depend on it. StartAsync records
 * whether four entitlements are held and subscribes to the credentials' change event. On each
 * change, fresh entitlements are compared with that record, and only a move from held to not held
 * triggers action: Strokes_Sync loss disables the drawing bridge, a caster session stops when its
 * required feature was lost, ProTier loss closes Pro stream textures, and losing every tracked
 * entitlement disconnects the hub. The record is then overwritten, so each revocation acts once.
 */
using NordeTecIPC.LeagueBroadcast.Commands;
using MiviDex.Common.Auth;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Config;
using MiviDex.Rpc.Client;
using MiviDex.Rpc.Contracts;
using MiviDex.Web.Services.StreamTextures;
using Farsight.Auth;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace MiviDex.Web.Services;

/// <summary>
/// Bridges entitlement changes to sidecar services:
/// - Stops DrawingSyncBridge when Strokes_Sync is revoked
/// - Stops streaming sessions when their features are revoked mid-session
/// - Disconnects HubConnectionService when all league tier is revoked
/// </summary>
public class CloudFeatureWatchdogService : IHostedService, IDisposable
{
    private readonly ILogger<CloudFeatureWatchdogService> _logger;
    private readonly IFeatureProvider _featureProvider;
    private readonly HubConnectionService _hubConnection;
    private readonly DrawingSyncBridge _drawingBridge;
    private readonly IEnumerable<ICasterSessionController> _casterSessions;
    private readonly CredentialsConfig _credentials;
    private readonly StreamTextureSessionService _streamTextures;

    /// <summary>
    /// Snapshot of entitlements as of StartAsync or the last fully handled change; a feature counts
    /// as revoked only when it is true here and false now.
    /// </summary>
    private bool _hadStrokeSync;
    private bool _hadMirrorSync;
    private bool _hadRemoteBrush;
    private bool _hadPro;

    public CloudFeatureWatchdogService(
        ILogger<CloudFeatureWatchdogService> logger,
        CredentialsConfig credentials,
        HubConnectionService hubConnection,
        DrawingSyncBridge drawingBridge,
        StreamTextureSessionService streamTextures,
        IEnumerable<ICasterSessionController> casterSessions)
    {
        _logger = logger;
        _credentials = credentials;
        // The same credentials object serves as both the entitlement source and the change-event
        // source.
        _featureProvider = credentials;
        _hubConnection = hubConnection;
        _drawingBridge = drawingBridge;
        _streamTextures = streamTextures;
        _casterSessions = casterSessions;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // The snapshot is taken before subscribing, so the first event is compared against the
        // state at startup.
        _hadStrokeSync = _featureProvider.HasFeature(Feature.Strokes_Sync);
        _hadMirrorSync = _featureProvider.HasFeature(Feature.Mirror_Sync);
        _hadRemoteBrush = _featureProvider.HasFeature(Feature.Remote_Brush);
        _hadPro = _featureProvider.HasFeature(Feature.ProTier);

        _credentials.OnCredentialsChanged += OnCredentialsChanged;

        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _credentials.OnCredentialsChanged -= OnCredentialsChanged;

        return Task.CompletedTask;
    }

    /// <summary>
    /// Must be async void to match the event signature, so every exception is caught and logged
    /// here rather than escaping the handler.
    /// </summary>
    private async void OnCredentialsChanged(object? sender, EventArgs e)
    {
        try
        {
            await HandleCredentialsChangedAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to apply entitlement change");
        }
    }

    /// <summary>
    /// Reads the snapshot fields, so it is only meaningful before they are overwritten at the end
    /// of HandleCredentialsChangedAsync. Features not listed return false, so a session requiring
    /// any other feature is never stopped.
    /// </summary>
    private bool WasRevoked(Feature feature) => feature switch
    {
        Feature.Strokes_Sync => _hadStrokeSync && !_featureProvider.HasFeature(Feature.Strokes_Sync),
        Feature.Mirror_Sync => _hadMirrorSync && !_featureProvider.HasFeature(Feature.Mirror_Sync),
        Feature.Remote_Brush => _hadRemoteBrush && !_featureProvider.HasFeature(Feature.Remote_Brush),
        Feature.ProTier => _hadPro && !_featureProvider.HasFeature(Feature.ProTier),
        _ => false
    };

    internal async Task HandleCredentialsChangedAsync()
    {
        var hasStrokeSync = _featureProvider.HasFeature(Feature.Strokes_Sync);
        var hasMirrorSync = _featureProvider.HasFeature(Feature.Mirror_Sync);
        var hasRemoteBrush = _featureProvider.HasFeature(Feature.Remote_Brush);
        var hasPro = _featureProvider.HasFeature(Feature.ProTier);

        // Stroke and mirror sync use the drawing bridge
        if (_hadStrokeSync && !hasStrokeSync)
        {
            _logger.LogWarning("Strokes_Sync revoked, disabling cross-client stroke sync");
            await _drawingBridge.DisableSyncAsync();
        }

        // Any streaming session whose required feature is no longer entitled must stop
        foreach (var session in _casterSessions)
        {
            // Sessions are stopped one at a time in enumeration order; an exception from one skips
            // the remaining sessions and all later steps.
            if (WasRevoked(session.RequiredFeature))
            {
                _logger.LogWarning("{Feature} revoked, stopping {Session}",
                    session.RequiredFeature, session.GetType().Name);
                await session.StopSessionAsync();
            }
        }

        // Pro stream textures require an entitlement; close those sessions on revocation.
        if (_hadPro && !hasPro)
        {
            _logger.LogWarning("ProTier revoked, stopping Pro stream textures");
            await _streamTextures.CloseProSessionsAsync();
        }

        // If stroke, mirror, remote brush, and pro tier are all revoked, disconnect League
        var hadAnyLegacy = _hadStrokeSync || _hadMirrorSync || _hadRemoteBrush || _hadPro;
        // Map_Layouts keeps the connection alive but is not in the snapshot. For example, holding
        // ProTier before and only Map_Layouts now gives hadAnyLegacy true and hasAnyLegacy true,
        // so there is no disconnect.
        var hasAnyLegacy = hasStrokeSync || hasMirrorSync || hasRemoteBrush || hasPro
            || _featureProvider.HasFeature(Feature.Map_Layouts);

        // If nothing was held before, nothing is disconnected, even though nothing is held now.
        if (hadAnyLegacy && !hasAnyLegacy)
        {
            _logger.LogWarning("All Broadcast Server entitlements revoked, disconnecting");
            await _hubConnection.DisconnectAsync();
        }

        // Runs only after every action succeeds; if an awaited step throws, the old snapshot
        // remains, and the next change repeats the comparison against it.
        _hadStrokeSync = hasStrokeSync;
        _hadMirrorSync = hasMirrorSync;
        _hadRemoteBrush = hasRemoteBrush;
        _hadPro = hasPro;
    }

    public void Dispose()
    {
        // Also unsubscribes here, so disposing without StopAsync leaves no handler attached.
        _credentials.OnCredentialsChanged -= OnCredentialsChanged;
    }
}
