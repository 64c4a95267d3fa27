using MiviDex.Web.Services.StreamTextures;
using MiviDex.Web.Services.Login;
using MiviDex.Common;
using MiviDex.Common.Hotkey;
using MiviDex.GameLib.Cinematics;
using MiviDex.GameLib.Cinematics.Data;
using MiviDex.Rpc;
using MiviDex.Web.Rpc;
using MiviDex.Web.Rpc.Generated;
using MiviDex.Web.Services;
using MiviDex.Web.Services.Advisories;
using MiviDex.Web.Services.Diagnostics;
using MiviDex.Web.Services.Webhooks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using AgentRpc = MiviDex.Rpc.IRpcSerializerProvider;

namespace MiviDex.Web.Extensions;

public static class WebServiceExtensions
{
    /// <summary>
    /// Registers the web RPC runtime, the generated RPC services and the host services built around them.
    /// </summary>
    /// <param name="services">The dependency injection service collection.</param>
    /// <param name="updateBucket">The update feed identifier consumed by the update services.</param>
    /// <param name="appId">The application identifier.</param>
    /// <param name="configureRpc">Optional callback that configures the FlatBuffers RPC options.</param>
    public static IServiceCollection AddWebRpc(this IServiceCollection services, string updateBucket, string appId, Action<FlatBuffersRpcOptions>? configureRpc = null)
    {
        // Passing a ready-made instance means the container returns this exact object. It does not
        // construct or dispose it.
        services.AddSingleton(new UpdateFeedDescriptor(updateBucket));
        services.AddSingleton(new AppIdentity(appId));
        // The serializer provider is a single prebuilt instance shared by every consumer of the
        // alias.
        services.AddSingleton<AgentRpc>(new HybridRpcSerializerProvider());
        services.AddFlatBuffersRpc(configureRpc);
        services.AddSingleton<GoogleLoginCoordinator>();
        services.AddSingleton<StreamTextureSessionService>();
        // Redirects are not followed and no proxy is used. Any request still running after 15
        // seconds is cancelled with a timeout.
        services.AddHttpClient("script-ai", client => client.Timeout = TimeSpan.FromSeconds(15))
                .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
                {
                    AllowAutoRedirect = false,
                    UseProxy = false
                });
        // This client uses the default handler, so system proxy settings and redirects apply.
        // Thirty minutes leaves room for large downloads.
        services.AddHttpClient("script-ai-download", client => client.Timeout = TimeSpan.FromMinutes(30));
        // This has the same 30 minute limit as downloads, but it bypasses any proxy while still
        // following redirects.
        services.AddHttpClient("script-ai-provisioning", client => client.Timeout = TimeSpan.FromMinutes(30))
                .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
                {
                    UseProxy = false
                });
        services.AddSingleton<ManagedOllamaRuntime>();
        services.AddSingleton<ScriptAiService>();
        // Every Add* host method below must be called after this one. Otherwise the RemoveAll
        // calls that follow would delete the registrations those methods make.
        services.AddGeneratedRpcServices();
        // Clear the generated default mappings for these contracts so that the registrations
        // made by the host-specific Add* methods below are the ones that resolve.
        services.RemoveAll<ICinematicsRpc>();
        // If the matching Add* method is never called, these contracts have no registration left,
        // and resolving them throws.
        services.RemoveAll<IHostedWorkspaceRpc>();
        services.RemoveAll<ICasterModeRpc>();
        services.RemoveAll<ICasterRemoteRpc>();
        services.RemoveAll<ICompanionRpc>();
        services.RemoveAll<IBrushRemoteRpc>();
        // Register the impl once as itself and alias the contract interfaces to the same instance.
        services.AddSingleton<NotificationRpcImpl>();
        // Both contracts resolve to the single NotificationRpcImpl, so notifications relayed and
        // served by RPC go through one object.
        services.AddSingleton<INotificationRpc>(static sp => sp.GetRequiredService<NotificationRpcImpl>());
        services.AddSingleton<INotificationRelay>(static sp => sp.GetRequiredService<NotificationRpcImpl>());
        services.AddSingleton<SettingsRpcImpl>();
        services.AddSingleton<ISettingsRpc>(static sp => sp.GetRequiredService<SettingsRpcImpl>());
        services.AddSingleton<AdvisoryService>();
        // The factory hands the host the same singleton other services inject.
        // AddHostedService<AdvisoryService>() would start a second, separate instance.
        services.AddHostedService(static sp => sp.GetRequiredService<AdvisoryService>());
        services.AddSingleton<AdvisoryRpcImpl>();
        services.AddSingleton<IAdvisoryRpc>(static sp => sp.GetRequiredService<AdvisoryRpcImpl>());
        services.AddSingleton<ServerRpcImpl>();
        services.AddSingleton<IServerRpc>(static sp => sp.GetRequiredService<ServerRpcImpl>());
        services.AddSingleton<ChampionDetailRpcImpl>();
        services.AddSingleton<IChampionDetailRpc>(static sp => sp.GetRequiredService<ChampionDetailRpcImpl>());
        services.AddSingleton<HubConnectionService>();
        services.AddSingleton<IBroadcastRpcConnection>(static sp => sp.GetRequiredService<HubConnectionService>());
        // This one instance serves as the broadcast connection and as the hosted service. The host
        // starts hosted services in registration order, so it starts before the room, drawing and
        // mirror services registered below.
        services.AddHostedService(static sp => sp.GetRequiredService<HubConnectionService>());
        services.AddSingleton<RoomSessionCoordinator>();
        services.AddHostedService(static sp => sp.GetRequiredService<RoomSessionCoordinator>());
        services.AddSingleton<DrawingSyncBridge>();
        services.AddHostedService(static sp => sp.GetRequiredService<DrawingSyncBridge>());
        services.AddSingleton<TelestratorDefaultsGate>();
        // The initializer is a separately constructed hosted service. The gate stays a plain
        // singleton so other services can share it.
        services.AddHostedService<TelestratorDefaultsInitializer>();
        services.AddSingleton<CloudFeatureWatchdogService>();
        services.AddHostedService(static sp => sp.GetRequiredService<CloudFeatureWatchdogService>());
        services.AddSingleton<MirrorSyncStatus>();
        services.AddSingleton<RoomRoleReconciler>();
        // Registered by type with no singleton alias, so nothing else can inject this hosted
        // instance.
        services.AddHostedService<RoomMemberStateService>();
        services.AddHostedService<BroadcastRttProbe>();
        services.AddSingleton<MirrorSyncHostService>();
        services.AddHostedService(static sp => sp.GetRequiredService<MirrorSyncHostService>());
        services.AddSingleton<MirrorReceiveService>();
        services.AddHostedService(static sp => sp.GetRequiredService<MirrorReceiveService>());
        // The receive service needs three registrations: itself, the hosted service and the
        // interface. All three resolve to one object, so its state is shared.
        services.AddSingleton<IMirrorReceiveService>(static sp => sp.GetRequiredService<MirrorReceiveService>());
        services.AddHostedService<MirrorSyncHotkeyHandler>();
        // More than one IHotkeySource can be registered. A consumer that takes
        // IEnumerable<IHotkeySource> sees every one of them.
        services.AddSingleton<IHotkeySource, MirrorSyncHotkeySource>();
        services.AddSingleton<CameraSyncHostService>();
        services.AddHostedService(static sp => sp.GetRequiredService<CameraSyncHostService>());
        services.AddSingleton<CameraReceiveService>();
        services.AddHostedService(static sp => sp.GetRequiredService<CameraReceiveService>());
        services.AddSingleton<ICameraReceiveService>(static sp => sp.GetRequiredService<CameraReceiveService>());
        services.AddHostedService<CameraSyncHotkeyHandler>();
        return services;
    }

    /// <summary>
    /// Registers the cinematics host-side services: the cinematic DB context, the broadcast
    /// binding resolver, the demo endpoint, the cinematics RPC and the cinematic and gizmo
    /// hotkey handlers.
    /// </summary>
    public static IServiceCollection AddCinematicsHost(this IServiceCollection services)
    {
        services.AddSingleton<CinematicDbContext>();
        services.AddSingleton<BroadcastBindingResolver>();
        services.AddSingleton<ICinematicDemoEndpoint, CinematicDemoEndpoint>();
        // Register the concrete once and alias the contract to the same instance, so the RPC
        // surface and the event bridges share one CinematicsRpcImpl.
        services.AddSingleton<CinematicsRpcImpl>();
        // Resolving ICinematicsRpc always yields the instance registered on the line above, never
        // a new one.
        services.AddSingleton<ICinematicsRpc>(static sp => sp.GetRequiredService<CinematicsRpcImpl>());
        services.AddSingleton<CinematicHotkeyHandler>();
        // Handlers are registered as themselves before the hosted alias, so one instance both
        // receives injected callers and runs as a background service.
        services.AddHostedService(static sp => sp.GetRequiredService<CinematicHotkeyHandler>());
        services.AddSingleton<GizmoHotkeyHandler>();
        services.AddHostedService(static sp => sp.GetRequiredService<GizmoHotkeyHandler>());
        return services;
    }

    /// <summary>
    /// Registers the hosted workspace RPC implementation and aliases its contract to the same instance.
    /// </summary>
    public static IServiceCollection AddHostedWorkspaceRpcHost(this IServiceCollection services)
    {
        services.AddSingleton<HostedWorkspaceRpcImpl>();
        // Resolving the contract returns the same instance as resolving the impl type.
        services.AddSingleton<IHostedWorkspaceRpc>(static sp => sp.GetRequiredService<HostedWorkspaceRpcImpl>());
        return services;
    }

    /// <summary>
    /// Registers the caster remote-control surface: the command executor, the page state tracker,
    /// the caster mode and caster remote RPCs, the caster remote bridge, the game data feed bridge
    /// and the auto-start service.
    /// </summary>
    public static IServiceCollection AddRemoteCasterHost(this IServiceCollection services)
    {
        services.AddSingleton<CasterCommandExecutor>();
        services.AddSingleton<CasterPageStateTracker>();
        services.AddHostedService(static sp => sp.GetRequiredService<CasterPageStateTracker>());
        services.AddSingleton<CasterModeRpcImpl>();
        services.AddSingleton<ICasterModeRpc>(static sp => sp.GetRequiredService<CasterModeRpcImpl>());
        // Both caster RPC impls follow the same pattern: the concrete type is registered first,
        // and the contract is an alias to it.
        services.AddSingleton<CasterRemoteRpcImpl>();
        services.AddSingleton<ICasterRemoteRpc>(static sp => sp.GetRequiredService<CasterRemoteRpcImpl>());
        services.AddSingleton<CasterRemoteBridge>();
        // This is one of several ICasterSessionController registrations. Which one a single
        // resolve returns depends on registration order.
        services.AddSingleton<ICasterSessionController>(static sp => sp.GetRequiredService<CasterRemoteBridge>());
        services.AddHostedService(static sp => sp.GetRequiredService<CasterRemoteBridge>());

        services.AddSingleton<GameDataFeedBridge>();
        // This alias is added after the CasterRemoteBridge one, so a single
        // ICasterSessionController resolve returns this bridge unless a later registration
        // follows.
        services.AddSingleton<ICasterSessionController>(static sp => sp.GetRequiredService<GameDataFeedBridge>());
        services.AddHostedService(static sp => sp.GetRequiredService<GameDataFeedBridge>());

        // The auto-start service is added after the bridges, so the host starts it after they have
        // started.
        services.AddHostedService<CasterRemoteAutoStartService>();
        return services;
    }

    /// <summary>
    /// Registers the Brush Remote surface: the command executor, the bridge, the `BrushRemote`
    /// RPC contract with its impl, and the auto-start service.
    /// </summary>
    public static IServiceCollection AddBrushRemoteHost(this IServiceCollection services)
    {
        services.AddSingleton<BrushCommandExecutor>();
        // This is the third ICasterSessionController registration after the caster and game data
        // bridges. A single GetService resolves the last one added, so it depends on the order the
        // Add* methods are called. IEnumerable<ICasterSessionController> yields all of them in
        // that order.
        services.AddSingleton<BrushRemoteBridge>();
        // Registered both as itself and as the session controller.
        services.AddSingleton<ICasterSessionController>(static sp => sp.GetRequiredService<BrushRemoteBridge>());
        services.AddHostedService(static sp => sp.GetRequiredService<BrushRemoteBridge>());
        services.AddSingleton<BrushRemoteRpcImpl>();
        services.AddSingleton<IBrushRemoteRpc>(static sp => sp.GetRequiredService<BrushRemoteRpcImpl>());
        // This is added last, so Brush Remote auto-start runs after its bridge has started.
        services.AddHostedService<BrushRemoteAutoStartService>();
        return services;
    }

    /// <summary>
    /// Registers the Companion Display surface: the `CompanionRpc` contract and its impl.
    /// </summary>
    public static IServiceCollection AddCompanionRpcHost(this IServiceCollection services)
    {
        services.AddSingleton<CompanionRpcImpl>();
        // The contract is an alias, so the impl is never instantiated twice.
        services.AddSingleton<ICompanionRpc>(static sp => sp.GetRequiredService<CompanionRpcImpl>());
        return services;
    }

    /// <summary>
    /// Registers the outbound webhook integration: the "webhooks" HTTP client (no redirects,
    /// 10 second timeout), the delivery service, and the hosted dispatch service.
    /// </summary>
    public static IServiceCollection AddWebhookIntegration(this IServiceCollection services)
    {
        // The timeout is set through ConfigureHttpClient. A request slower than 10 seconds fails,
        // and a redirect response comes back to the caller as is.
        services.AddHttpClient("webhooks", _ => { })
            .ConfigurePrimaryHttpMessageHandler(_ => new HttpClientHandler { AllowAutoRedirect = false })
            .ConfigureHttpClient((_, client) => client.Timeout = TimeSpan.FromSeconds(10));
        services.AddSingleton<WebhookDeliveryService>();
        services.AddSingleton<IWebhookService>(static sp => sp.GetRequiredService<WebhookDeliveryService>());
        services.AddSingleton<WebhookDispatchService>();
        // The dispatcher registered as a singleton is the same instance the host runs, so callers
        // enqueue into the running service.
        services.AddHostedService(static sp => sp.GetRequiredService<WebhookDispatchService>());
        return services;
    }

    /// <summary>
    /// Registers the performance diagnostics service (also as a hosted service) together with its
    /// export service, so callers enable both with a single call.
    /// </summary>
    public static IServiceCollection AddPerfDiagnostics(this IServiceCollection services)
    {
        services.AddSingleton<PerfDiagnosticsService>();
        // The hosted service and injected users share one diagnostics instance. The export service
        // is built by type and gets its own instance.
        services.AddHostedService(static sp => sp.GetRequiredService<PerfDiagnosticsService>());
        services.AddHostedService<PerfDiagnosticsExportService>();
        return services;
    }
}
