/*
 * Plugs caster-specific settings into the shared remote-session auto-start base class: the
 * auto-start config flag, whether the bridge already has a session, and the LeagueCaster feature
 * check. It also supplies how a caster session is started.
 */
using MiviDex.Common.Config;
using MiviDex.Web.Rpc;
using Farsight.Auth;
using NordeTecIPC.LeagueBroadcast.Commands;

namespace MiviDex.Web.Services;

/// <summary>
/// Starts a CasterRemote session automatically when auto-start is enabled and the caster feature is available.
/// </summary>
public class CasterRemoteAutoStartService : RemoteSessionAutoStartService
{
    private readonly IServiceProvider _services;
    private readonly CasterRemoteBridge _bridge;
    private readonly ServerConnectionConfig _config;
    private readonly IFeatureProvider _featureProvider;

    public CasterRemoteAutoStartService(
        ILogger<CasterRemoteAutoStartService> logger,
        IServiceProvider services,
        RoomSessionCoordinator roomCoordinator,
        CasterRemoteBridge bridge,
        ServerConnectionConfig config,
        IFeatureProvider featureProvider)
        : base(logger, roomCoordinator)
    {
        _services = services;
        _bridge = bridge;
        _config = config;
        _featureProvider = featureProvider;
    }

    protected override string LogTag => "[CasterAutoStart]";

    protected override bool AutoStartEnabled => _config.AutoStartRemoteCaster;

    protected override bool SessionActive => _bridge.IsSessionActive;

    protected override bool Entitled => _featureProvider.HasFeature(Feature.LeagueCaster);

    protected override async Task<StartOutcome> StartSessionAsync()
    {
        // The RPC implementation is resolved from the service provider on each start call, and its
        // response is mapped field for field into a StartOutcome.
        var rpc = _services.GetRequiredService<CasterRemoteRpcImpl>();
        var response = await rpc.StartSession();
        return new StartOutcome(response.Active, response.RoomName, response.Error);
    }
}
