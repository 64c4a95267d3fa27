/*
 * Wires each generated RPC contract to three things: a scoped DI registration mapping the
 * interface to its Impl class, a router factory that yields an implementation from a service
 * provider, and the contract's singleton dispatcher. AddGeneratedRpcServices fills the container,
 * and RegisterGeneratedDispatchers configures an RpcRouter. The three lists cover the same
 * nineteen contracts, so a new contract needs an entry in each. ResolveOrNull decides whether a
 * factory returns an instance or null, depending on what the container knows about the contract.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace MiviDex.Web.Rpc.Generated
{
    /// <summary>
    /// Extension methods for registering generated RPC services and dispatchers.
    /// </summary>
    public static class GeneratedRpcRegistration
    {
        /// <summary>
        /// Register all generated RPC implementations with the service collection.
        /// </summary>
        public static IServiceCollection AddGeneratedRpcServices(this IServiceCollection services)
        {
            // With scoped lifetime, one scope always gets the same instance for a contract and
            // each new scope gets a new one. The key is the interface only; the Impl class itself
            // is not registered as a service.
            services.AddScoped<IAccountRpc, AccountRpcImpl>();
            services.AddScoped<IAdvisoryRpc, AdvisoryRpcImpl>();
            services.AddScoped<IBrushRemoteRpc, BrushRemoteRpcImpl>();
            services.AddScoped<ICasterModeRpc, CasterModeRpcImpl>();
            services.AddScoped<ICasterRemoteRpc, CasterRemoteRpcImpl>();
            services.AddScoped<IChampionDetailRpc, ChampionDetailRpcImpl>();
            services.AddScoped<ICinematicsRpc, CinematicsRpcImpl>();
            services.AddScoped<ICompanionRpc, CompanionRpcImpl>();
            services.AddScoped<IDrawingConfigRpc, DrawingConfigRpcImpl>();
            services.AddScoped<IHostedWorkspaceRpc, HostedWorkspaceRpcImpl>();
            services.AddScoped<IDrawingClientRpc, DrawingClientRpcImpl>();
            services.AddScoped<INotificationRpc, NotificationRpcImpl>();
            services.AddScoped<IPingRpc, PingRpcImpl>();
            services.AddScoped<IProfileRpc, ProfileRpcImpl>();
            services.AddScoped<ISceneRpc, SceneRpcImpl>();
            services.AddScoped<IServerRpc, ServerRpcImpl>();
            services.AddScoped<ISettingsRpc, SettingsRpcImpl>();
            services.AddScoped<ISubscriptionRpc, SubscriptionRpcImpl>();
            services.AddScoped<IWindowRpc, WindowRpcImpl>();
            // Returns the same collection so calls can be chained.
            return services;
        }

        /// <summary>
        /// Register all generated RPC dispatchers with the router.
        /// </summary>
        public static void RegisterGeneratedDispatchers(this MiviDex.Rpc.RpcRouter router)
        {
            // Register factory methods for the Impl classes first
            router.RegisterImplementationFactory(typeof(IAccountRpc), sp => ResolveOrNull(sp, typeof(IAccountRpc), typeof(AccountRpcImpl)));
            // Each lambda runs only when the router calls it with a provider, so the container
            // need not be built when these factories are registered.
            router.RegisterImplementationFactory(typeof(IAdvisoryRpc), sp => ResolveOrNull(sp, typeof(IAdvisoryRpc), typeof(AdvisoryRpcImpl)));
            router.RegisterImplementationFactory(typeof(IBrushRemoteRpc), sp => ResolveOrNull(sp, typeof(IBrushRemoteRpc), typeof(BrushRemoteRpcImpl)));
            router.RegisterImplementationFactory(typeof(ICasterModeRpc), sp => ResolveOrNull(sp, typeof(ICasterModeRpc), typeof(CasterModeRpcImpl)));
            router.RegisterImplementationFactory(typeof(ICasterRemoteRpc), sp => ResolveOrNull(sp, typeof(ICasterRemoteRpc), typeof(CasterRemoteRpcImpl)));
            router.RegisterImplementationFactory(typeof(IChampionDetailRpc), sp => ResolveOrNull(sp, typeof(IChampionDetailRpc), typeof(ChampionDetailRpcImpl)));
            router.RegisterImplementationFactory(typeof(ICinematicsRpc), sp => ResolveOrNull(sp, typeof(ICinematicsRpc), typeof(CinematicsRpcImpl)));
            router.RegisterImplementationFactory(typeof(ICompanionRpc), sp => ResolveOrNull(sp, typeof(ICompanionRpc), typeof(CompanionRpcImpl)));
            router.RegisterImplementationFactory(typeof(IDrawingConfigRpc), sp => ResolveOrNull(sp, typeof(IDrawingConfigRpc), typeof(DrawingConfigRpcImpl)));
            router.RegisterImplementationFactory(typeof(IHostedWorkspaceRpc), sp => ResolveOrNull(sp, typeof(IHostedWorkspaceRpc), typeof(HostedWorkspaceRpcImpl)));
            router.RegisterImplementationFactory(typeof(IDrawingClientRpc), sp => ResolveOrNull(sp, typeof(IDrawingClientRpc), typeof(DrawingClientRpcImpl)));
            router.RegisterImplementationFactory(typeof(INotificationRpc), sp => ResolveOrNull(sp, typeof(INotificationRpc), typeof(NotificationRpcImpl)));
            router.RegisterImplementationFactory(typeof(IPingRpc), sp => ResolveOrNull(sp, typeof(IPingRpc), typeof(PingRpcImpl)));
            router.RegisterImplementationFactory(typeof(IProfileRpc), sp => ResolveOrNull(sp, typeof(IProfileRpc), typeof(ProfileRpcImpl)));
            router.RegisterImplementationFactory(typeof(ISceneRpc), sp => ResolveOrNull(sp, typeof(ISceneRpc), typeof(SceneRpcImpl)));
            router.RegisterImplementationFactory(typeof(IServerRpc), sp => ResolveOrNull(sp, typeof(IServerRpc), typeof(ServerRpcImpl)));
            router.RegisterImplementationFactory(typeof(ISettingsRpc), sp => ResolveOrNull(sp, typeof(ISettingsRpc), typeof(SettingsRpcImpl)));
            router.RegisterImplementationFactory(typeof(ISubscriptionRpc), sp => ResolveOrNull(sp, typeof(ISubscriptionRpc), typeof(SubscriptionRpcImpl)));
            router.RegisterImplementationFactory(typeof(IWindowRpc), sp => ResolveOrNull(sp, typeof(IWindowRpc), typeof(WindowRpcImpl)));

            // Register dispatchers
            router.RegisterDispatcher<IAccountRpc>(AccountRpcDispatcher.Instance);
            // Dispatchers are shared single instances, one per contract, keyed by the generic
            // interface type; the implementation object is handed to InvokeAsync on each call
            // rather than stored.
            router.RegisterDispatcher<IAdvisoryRpc>(AdvisoryRpcDispatcher.Instance);
            router.RegisterDispatcher<IBrushRemoteRpc>(BrushRemoteRpcDispatcher.Instance);
            router.RegisterDispatcher<ICasterModeRpc>(CasterModeRpcDispatcher.Instance);
            router.RegisterDispatcher<ICasterRemoteRpc>(CasterRemoteRpcDispatcher.Instance);
            router.RegisterDispatcher<IChampionDetailRpc>(ChampionDetailRpcDispatcher.Instance);
            router.RegisterDispatcher<ICinematicsRpc>(CinematicsRpcDispatcher.Instance);
            router.RegisterDispatcher<ICompanionRpc>(CompanionRpcDispatcher.Instance);
            router.RegisterDispatcher<IDrawingConfigRpc>(DrawingConfigRpcDispatcher.Instance);
            router.RegisterDispatcher<IHostedWorkspaceRpc>(HostedWorkspaceRpcDispatcher.Instance);
            router.RegisterDispatcher<IDrawingClientRpc>(DrawingClientRpcDispatcher.Instance);
            router.RegisterDispatcher<INotificationRpc>(NotificationRpcDispatcher.Instance);
            router.RegisterDispatcher<IPingRpc>(PingRpcDispatcher.Instance);
            router.RegisterDispatcher<IProfileRpc>(ProfileRpcDispatcher.Instance);
            router.RegisterDispatcher<ISceneRpc>(SceneRpcDispatcher.Instance);
            router.RegisterDispatcher<IServerRpc>(ServerRpcDispatcher.Instance);
            router.RegisterDispatcher<ISettingsRpc>(SettingsRpcDispatcher.Instance);
            router.RegisterDispatcher<ISubscriptionRpc>(SubscriptionRpcDispatcher.Instance);
            // The Settings, Subscription and Window dispatchers each cast the implementation to
            // their own interface in InvokeAsync, so pairing a dispatcher with the wrong contract
            // fails only at call time.
            router.RegisterDispatcher<IWindowRpc>(WindowRpcDispatcher.Instance);
        }

        /// <summary>
        /// Tries to resolve the implementation type from the service provider. If that fails and the
        /// contract is not registered, returns null; otherwise creates an instance of the implementation type.
        /// </summary>
        private static object? ResolveOrNull(IServiceProvider sp, Type contract, Type implementation)
        {
            // The default container resolves only registered service types. Because
            // AddGeneratedRpcServices registers interfaces, looking up the Impl class yields null
            // unless it was also registered as a concrete service.
            var service = sp.GetService(implementation);
            // A concrete registration of the Impl wins, and its configured lifetime applies.
            if (service != null) return service;

            // If the contract is not registered in DI, there is nothing to resolve
            if (sp.GetService(typeof(Microsoft.Extensions.DependencyInjection.IServiceProviderIsService)) is Microsoft.Extensions.DependencyInjection.IServiceProviderIsService isService
                && !isService.IsService(contract))
            {
                // The contract is unknown to the container, for example when
                // AddGeneratedRpcServices was never called, so the factory yields null. If the
                // provider offers no IServiceProviderIsService, this check is skipped and
                // construction is attempted anyway.
                return null;
            }

            // The contract is registered but the Impl is not, so this builds a fresh Impl and
            // fills its constructor parameters from the provider; it throws if a required
            // dependency cannot be resolved. Trace: after AddGeneratedRpcServices,
            // GetService(typeof(PingRpcImpl)) is null and IsService(IPingRpc) is true, so a new
            // PingRpcImpl is created here instead of the scoped registration being used.
            return Microsoft.Extensions.DependencyInjection.ActivatorUtilities.CreateInstance(sp, implementation);
        }

        /// <summary>
        /// Register all generated lane registrations with the router.
        /// </summary>
        public static void RegisterGeneratedRpcLanes(this MiviDex.Rpc.RpcRouter router)
        {
        }
    }
}
