/*
 * Wires generated RPC code into a host through three extension methods. One extends
 * IServiceCollection and adds nothing. One registers a shared dispatcher instance for each
 * contract interface on an RpcRouter. One assigns RPC lanes to specific method names. A private
 * helper resolves an implementation type from a service provider, or reports null when the
 * contract has no registration.
 */
using Microsoft.Extensions.DependencyInjection;

namespace MiviDex.Rpc.Generated;

/// <summary>
/// Registers per-contract dispatchers.
/// </summary>
public static class GeneratedRpcRegistration
{
    /// <summary>
    /// Returns the collection unchanged without registering anything, so it can sit in a call
    /// chain; dispatchers are attached to the router separately by RegisterGeneratedDispatchers.
    /// </summary>
    public static IServiceCollection AddGeneratedRpcServices(this IServiceCollection services)
    {
        return services;
    }

    /// <summary>Registers all generated contract dispatchers.</summary>
    public static void RegisterGeneratedDispatchers(this RpcRouter router)
    {
        // Each dispatcher's shared Instance is registered under the contract interface named in
        // the type argument; sixteen contracts are listed, one call each.
        router.RegisterDispatcher<global::MiviDex.Rpc.Contracts.IBrushRpc>(global::MiviDex.Rpc.Contracts.Generated.BrushRpcDispatcher.Instance);
        router.RegisterDispatcher<global::MiviDex.Rpc.Contracts.ICasterRpc>(global::MiviDex.Rpc.Contracts.Generated.CasterRpcDispatcher.Instance);
        router.RegisterDispatcher<global::MiviDex.Rpc.Contracts.IDrawingRpc>(global::MiviDex.Rpc.Contracts.Generated.DrawingRpcDispatcher.Instance);
        router.RegisterDispatcher<global::MiviDex.Rpc.Contracts.IGameRpc>(global::MiviDex.Rpc.Contracts.Generated.GameRpcDispatcher.Instance);
        router.RegisterDispatcher<global::MiviDex.Rpc.Contracts.IHostedAssetRpc>(global::MiviDex.Rpc.Contracts.Generated.HostedAssetRpcDispatcher.Instance);
        router.RegisterDispatcher<global::MiviDex.Rpc.Contracts.IHostedDataRpc>(global::MiviDex.Rpc.Contracts.Generated.HostedDataRpcDispatcher.Instance);
        router.RegisterDispatcher<global::MiviDex.Rpc.Contracts.IHostedDraftRpc>(global::MiviDex.Rpc.Contracts.Generated.HostedDraftRpcDispatcher.Instance);
        router.RegisterDispatcher<global::MiviDex.Rpc.Contracts.IHostedGameRpc>(global::MiviDex.Rpc.Contracts.Generated.HostedGameRpcDispatcher.Instance);
        router.RegisterDispatcher<global::MiviDex.Rpc.Contracts.IHostedLeaseRpc>(global::MiviDex.Rpc.Contracts.Generated.HostedLeaseRpcDispatcher.Instance);
        router.RegisterDispatcher<global::MiviDex.Rpc.Contracts.IHostedMatchRpc>(global::MiviDex.Rpc.Contracts.Generated.HostedMatchRpcDispatcher.Instance);
        router.RegisterDispatcher<global::MiviDex.Rpc.Contracts.IHostedMemberRpc>(global::MiviDex.Rpc.Contracts.Generated.HostedMemberRpcDispatcher.Instance);
        router.RegisterDispatcher<global::MiviDex.Rpc.Contracts.IHostedPostGameRpc>(global::MiviDex.Rpc.Contracts.Generated.HostedPostGameRpcDispatcher.Instance);
        router.RegisterDispatcher<global::MiviDex.Rpc.Contracts.IHostedSeasonRpc>(global::MiviDex.Rpc.Contracts.Generated.HostedSeasonRpcDispatcher.Instance);
        router.RegisterDispatcher<global::MiviDex.Rpc.Contracts.IHostedTeamRpc>(global::MiviDex.Rpc.Contracts.Generated.HostedTeamRpcDispatcher.Instance);
        router.RegisterDispatcher<global::MiviDex.Rpc.Contracts.IRoomRpc>(global::MiviDex.Rpc.Contracts.Generated.RoomRpcDispatcher.Instance);
        router.RegisterDispatcher<global::MiviDex.Rpc.Contracts.IWorkspaceRpc>(global::MiviDex.Rpc.Contracts.Generated.WorkspaceRpcDispatcher.Instance);
    }

    /// <summary>
    /// Prefers an implementation already registered in sp; failing that, returns null when the
    /// provider can report registrations and the contract is not among them; otherwise builds the
    /// implementation with ActivatorUtilities, which takes constructor arguments from sp and throws
    /// if one cannot be resolved.
    /// </summary>
    private static object? ResolveOrNull(IServiceProvider sp, Type contract, Type implementation)
    {
        var impl = sp.GetService(implementation);
        if (impl is not null)
        {
            return impl;
        }

        // When the provider offers no IServiceProviderIsService, this check is skipped and
        // construction is attempted anyway.
        if (sp.GetService<IServiceProviderIsService>() is { } isService
            && !isService.IsService(contract))
        {
            return null;
        }

        return ActivatorUtilities.CreateInstance(sp, implementation);
    }

    /// <summary>Registers lane affinity for generated RPC methods.</summary>
    public static void RegisterGeneratedRpcLanes(this RpcRouter router)
    {
        // Lanes are stored by method name in the static RpcLaneRegistry rather than on the router
        // instance, so these two camera-state methods get the Latest lane for the whole process.
        RpcLaneRegistry.Register("game.send_camera_state", RpcLane.Latest);
        RpcLaneRegistry.Register("game.subscribe_camera_state", RpcLane.Latest);
    }
}
