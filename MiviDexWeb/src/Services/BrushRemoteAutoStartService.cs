using MiviDex.Common.Config;
using MiviDex.Web.Rpc;
using Farsight.Auth;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Services;

/// <summary>
/// Starts a Brush Remote session automatically when auto-start is enabled and the remote brush feature is available.
/// </summary>
public class BrushRemoteAutoStartService : RemoteSessionAutoStartService
{
    private readonly IServiceProvider _services;
    private readonly BrushRemoteBridge _bridge;
    private readonly ServerConnectionConfig _config;
    private readonly IFeatureProvider _featureProvider;

    public BrushRemoteAutoStartService(
        ILogger<BrushRemoteAutoStartService> logger,
        IServiceProvider services,
        RoomSessionCoordinator roomCoordinator,
        BrushRemoteBridge bridge,
        ServerConnectionConfig config,
        IFeatureProvider featureProvider)
        : base(logger, roomCoordinator)
    {
        _services = services;
        _bridge = bridge;
        _config = config;
        _featureProvider = featureProvider;
    }

    protected override string LogTag => "[BrushAutoStart]";

    protected override bool AutoStartEnabled => _config.AutoStartRemoteBrush;

    protected override bool SessionActive => _bridge.IsSessionActive;

    /// <summary>
    /// The same feature BrushRemoteRpcImpl checks before it starts a session.
    /// </summary>
    protected override bool Entitled => _featureProvider.HasFeature(Feature.BrushingRemote);

    protected override async Task<StartOutcome> StartSessionAsync()
    {
        var rpc = _services.GetRequiredService<BrushRemoteRpcImpl>();
        var response = await rpc.StartBrushRemote();
        return new StartOutcome(response.Active, response.RoomName, response.Error);
    }
}
