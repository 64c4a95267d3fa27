/*
 * Builds the application's dependency-injection graph in two layers. AddHostServices first calls
 * AddHostCoreServices, which registers crash handling, update checks, configs, three named HTTP
 * clients and the Cognito and SigV4 authentication stack. It then calls AddBroadcastServices,
 * which registers the databases, hosted-data sync, style management, asset and game-data sources,
 * the ingame controller graph and the Twitch services. Many services are registered once as
 * concrete singletons and exposed again through interface or hosted-service registrations that
 * resolve that same instance, so the background loop and the injected object share state. One
 * region value and one federated credentials object feed the Cognito provider, the S3 client, the
 * request signer and the default gateway URL.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.Extensions.NETCore.Setup;
using Amazon.S3;
using Amazon.Runtime;
using AwsSignatureVersion4;
using MiviDex.Common.Auth.Config;
using MiviDex.Common.Auth.Providers;
using MiviDex.Common.Auth.Services;
using MiviDex.Common.Auth.Services.Login;
using MiviDex.Common.Config;
using MiviDex.Common.Data.AppState;
using MiviDex.Common.Database;
using MiviDex.Common.Hotkey;
using MiviDex.Common.Style;
using MiviDex.Common.Style.Export;
using MiviDex.Common.Style.Serialization;
using MiviDex.Common.Style.Set;
using MiviDex.Common.Runtime;
using MiviDex.GameLib;
using MiviDex.GameLib.Ingame;
using MiviDex.GameLib.Ingame.Services;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.GameLib.Ingame.State.Serialization.ChampionDetail;
using MiviDex.GameLib.Replay.Data;
using MiviDex.Host.Abstractions;
using MiviDex.Host.Services;
using Farsight.Auth;
using Farsight.Web;
using MiviDex.Web.Services;
using MiviDex.Web.Extensions;
using MiviDex.Web.Services.HostedData;
using MiviDex.Web.Services.LeagueUi;
using MiviDex.Web.Services.Login;
using MiviDex.Web.Services.Telemetry;
using NordeTecIPC.LeagueBroadcast.PostGame;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
namespace MiviDex.Host.Extensions;

/// Extension methods for registering services in the dependency injection container.
public static class HostServiceExtensions
{
    /// Adds all host-layer services to the dependency injection container.
    /// Account/login services are mode-agnostic and always registered.
    /// Broadcast/database services are registered through <see cref="AddBroadcastServices"/>.
    public static IServiceCollection AddHostServices(this IServiceCollection services, ServerMode mode)
    {
        // Core services go in first; the broadcast layer is added on top for whichever mode is
        // passed, and mode is only used further down by AddGameDataSource.
        AddHostCoreServices(services);
        AddBroadcastServices(services, mode);
        return services;
    }

    /// Adds services that are loaded in both <see cref="ServerMode.Broadcast"/> and
    /// <see cref="ServerMode.Server"/> modes — the "general web services".
    /// Account, auth, HTTP, AWS and other things the renderer needs even when
    /// the launcher is sitting at the login/landing page, plus the one mode-agnostic service
    /// (<see cref="WebServerInfoService"/>, the renderer's /api/self source).
    /// Kept free of the client-Twitch stack, the database + flatbuffers +
    /// replay machinery, the game-lib + IngameController graph, CDragon, the asset manager and
    /// the game data source: all of those exist only to serve the ingame broadcast overlay and are
    /// registered by <see cref="AddBroadcastServices"/> instead.
    public static IServiceCollection AddHostCoreServices(this IServiceCollection services)
    {
        services.AddSingleton<CrashReportGenerator>();
        // TryAdd leaves any IExceptionHandler registered before this call in place, so a caller
        // can supply its own handler by registering it first.
        services.TryAddSingleton<MiviDex.Host.Abstractions.IExceptionHandler, DefaultExceptionHandler>();
        services.AddHostedService<AppCrashHandler>();
        // One UpdateProvider answers IUpdateProvider and runs the update check.
        services.AddSingleton<UpdateProvider>();
        services.AddSingleton<IUpdateProvider>(sp => sp.GetRequiredService<UpdateProvider>());
        services.AddHostedService(sp => sp.GetRequiredService<UpdateProvider>());
        // Registers the already-built StoragePaths object as the singleton instance rather than
        // letting the container construct one.
        services.AddSingleton<IAppStoragePaths>(ConfigUtils.StoragePaths);
        ConfigUtils.RegisterAllConfigs(services);
        services.AddSingleton<AppStateContext>();
        services.AddSingleton<BroadcastRuntimeContext>();
        services.AddHostedService<GameCameraZoomService>();
        
        // AWS execute-api client with signing and TLS hardening
        services.AddHttpClient("aws-execute-api", _ => { })
            .ConfigureHttpClient((_, client) =>
            {
                // The signed AWS client fails after 10 seconds, a third of the 30-second public
                // client, so a stalled gateway call surfaces quickly.
                client.Timeout = TimeSpan.FromSeconds(10);
            })
            .ConfigurePrimaryHttpMessageHandler(_ => new HttpClientHandler
            {
                AllowAutoRedirect = true,
                SslProtocols = System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls13,
                MaxResponseHeadersLength = 128
            });
        
        // general public API client (TLS hardened, no AWS signing)
        services.AddHttpClient("public-api", _ => { })
            .ConfigureHttpClient((_, client) =>
            {
                // MaxResponseHeadersLength on these handlers is counted in kilobytes, so 128 caps
                // response headers at 128 KB.
                client.Timeout = TimeSpan.FromSeconds(30);
            })
            .ConfigurePrimaryHttpMessageHandler(_ => new HttpClientHandler
            {
                AllowAutoRedirect = true,
                SslProtocols = System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls13,
                MaxResponseHeadersLength = 128
            });
        
        // Advisory feed client: redirects disabled, TLS hardened
        services.AddHttpClient("advisory-feed", _ => { })
            .ConfigureHttpClient((_, client) =>
            {
                // With redirects disabled, a 3xx answer from the feed comes back to the caller
                // as-is instead of being followed; all decompression methods are accepted
                // transparently.
                client.Timeout = TimeSpan.FromSeconds(10);
            })
            .ConfigurePrimaryHttpMessageHandler(_ => new HttpClientHandler
            {
                AllowAutoRedirect = false,
                AutomaticDecompression = System.Net.DecompressionMethods.All,
                SslProtocols = System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls13,
                MaxResponseHeadersLength = 128
            });
        services.AddSingleton<GoogleOAuth>();
        services.AddSingleton<EmailPasswordAuth>();
        // Singleton, so every consumer, including the gateway client delegate and GameLibFetcher
        // below, validates against the same service instance.
        services.AddSingleton<ICredentialsValidationService, AwsCredentialsValidationService>(); // validates and updates signing credentials
        
        // AWS Cognito federation
        const string cognitoIdentityPoolId = "YOUR_COGNITO_IDENTITY_POOL_ID";
        // Only used to build the fallback gateway URL when the configuration has no
        // AuthApiGateway:BaseUrl entry.
        const string sigV4ApiGatewayId = "your-api-gateway-id";
        // This one region is shared by the Cognito provider, the S3 client, the SigV4 signer
        // settings and the default gateway host name, so changing it moves all four together.
        var awsRegion = RegionEndpoint.EUCentral1;
        
        // Registers the RegionEndpoint itself so other services can inject the same region.
        services.AddSingleton(awsRegion);
        // The credentials object is built by hand because the pool id and region are local values
        // the container cannot supply.
        services.AddSingleton(sp => new FederatedCognitoCredentials(
            cognitoIdentityPoolId,
            awsRegion,
            sp.GetRequiredService<ILogger<FederatedCognitoCredentials>>()
        ));
        // Both credential base types forward to the one FederatedCognitoCredentials singleton, so
        // S3, the signer and the gateway client all see the same identity and refreshed tokens.
        services.AddSingleton<CognitoAWSCredentials>(sp => sp.GetRequiredService<FederatedCognitoCredentials>());
        services.AddSingleton<AWSCredentials>(sp => sp.GetRequiredService<FederatedCognitoCredentials>());
        services.AddSingleton<IAmazonS3>(sp =>
        {
            // The S3 client is created lazily on first resolve and takes its credentials from the
            // shared federated singleton.
            var options = new AWSOptions
            {
                Region = awsRegion,
                Profile = "default",
                Credentials = sp.GetRequiredService<AWSCredentials>()
            };
            
            return options.CreateServiceClient<IAmazonS3>();
        });
        
        // Transient because IHttpClientFactory builds a fresh delegating handler each time it
        // assembles a handler chain; a shared instance cannot be reused across chains.
        services.AddTransient<AwsSignatureHandler>();
        // Signer settings pair the region's system name with the execute-api service name; with
        // EUCentral1 that is eu-central-1, matching the host in the fallback gateway URL.
        services.AddTransient(sp => new AwsSignatureHandlerSettings(
            awsRegion.SystemName,
            "execute-api",
            sp.GetRequiredService<AWSCredentials>()
        ));
        
        // Get sub-client for AWS API calls
        services.AddHttpClient("aws-execute-api")
            .AddHttpMessageHandler<AwsSignatureHandler>();
        
        services.AddSingleton<CognitoLoginFederationService>();
        
        // The hosted service resolves the singleton above, so the background loop and injected
        // consumers share one federation service.
        services.AddHostedService(sp => sp.GetRequiredService<CognitoLoginFederationService>());
        services.AddHttpContextAccessor();
        // Transient forwarding means each resolve returns whatever CredentialsConfig the container
        // currently holds; it throws if CredentialsConfig cannot be resolved.
        services.AddTransient<IFeatureProvider>(sp => sp.GetRequiredService<CredentialsConfig>());
        // Scoped, so one entitlement service exists per scope and is shared by everything resolved
        // within it.
        services.AddScoped<IFeatureEntitlementService, FeatureEntitlementService>();
        
        // A client factory delegate is passed instead of a client so each call takes a fresh
        // signed client from IHttpClientFactory. The base URL comes from configuration and falls
        // back to the id-region execute-api host when configuration is absent or lacks the key.
        services.AddSingleton<IAuthApiGateway>(sp => new AuthApiGatewayClient(
            () => sp.GetRequiredService<IHttpClientFactory>().CreateClient("aws-execute-api"),
            sp.GetRequiredService<AWSCredentials>(),
            ct => sp.GetRequiredService<ICredentialsValidationService>().ValidateAndRefreshAsync(ct),
            sp.GetRequiredService<ILogger<AuthApiGatewayClient>>(),
            sp.GetService<IConfiguration>()?["AuthApiGateway:BaseUrl"] ?? $"https://{sigV4ApiGatewayId}.execute-api.{awsRegion.SystemName}.amazonaws.com/"
        ));
        // Get returns null when the ApiGatewayService section is missing, so the ?? new() supplies
        // default options instead of registering null.
        services.AddSingleton(sp => sp.GetService<IConfiguration>()?.GetSection("ApiGatewayService").Get<ApiGatewayServiceOptions>() ?? new());
        services.AddTransient<ApiGatewayService>();
        services.AddSingleton<PendingReferralCodeService>();
        services.AddSingleton<TelemetryTokenProvider>();
        services.AddSingleton<HostedDataTokenProvider>();
        services.AddSingleton<IHostedDataTokenProvider>(sp => sp.GetRequiredService<HostedDataTokenProvider>());
        services.AddSingleton<HostedWorkspaceClient>();
        services.AddHostedService(sp => sp.GetRequiredService<HostedWorkspaceClient>());
        services.AddSingleton<FontManager>();
        services.AddHostedService(sp => sp.GetRequiredService<FontManager>());
        // GetService rather than GetRequiredService, so the fetcher is still built, with a null
        // validator, if no ICredentialsValidationService is registered.
        services.AddSingleton<IGameLibFetcher>(sp => new GameLibFetcher(
            sp.GetRequiredService<ILogger<GameLibFetcher>>(),
            sp.GetRequiredService<IAmazonS3>(),
            sp.GetService<ICredentialsValidationService>(),
            "your-gamelib-bucket"));
        services.AddSingleton<ILoginService, LoginService>();
        services.AddTransient<UserLoginFlow>();
        services.AddSingleton<WebServerInfoService>();
        return services;
    }

    /// Adds services that exist to serve the ingame broadcast overlay: the database and flatbuffers
    /// machinery, the game-lib + <see cref="IngameController"/> graph, Community Dragon, the asset
    /// manager, the game data source, and the client-Twitch stack.
    private static IServiceCollection AddBroadcastServices(this IServiceCollection services, ServerMode mode)
    {
        services.AddSingleton<IGameSessionService, LeagueGameSessionService>();
        services.AddSingleton<IBroadcastCaptureActivity, BroadcastCaptureActivity>();
        services.AddSingleton<BroadcastRuntimeModeService>();
        services.AddSingleton<DatabaseController>();
        services.AddSingleton<GameDatabase>();
        // Historic post-game data is stored as flatbuffers files under the games folder inside
        // ConfigUtils.DataPath.
        services.AddSingleton(sp => new FlatbuffersFileDatabaseController<PostGameHistoricGameData>(
            sp.GetRequiredService<ILogger<FlatbuffersFileDatabaseController<PostGameHistoricGameData>>>(),
            Path.Combine(ConfigUtils.DataPath, "games")));
        services.AddSingleton<MatchDatabase>();
        services.AddSingleton<TeamDatabase>();
        services.AddSingleton<SeasonDatabase>();
        services.AddSingleton<ChampionAvailabilityDatabase>();
        services.AddSingleton<ChampionPatchLedgerService>();
        services.AddHostedService(sp => sp.GetRequiredService<ChampionPatchLedgerService>());
        services.AddSingleton<DatabaseRefreshService>();
        services.AddSingleton<SequenceDbContext>();
        // Built by hand, so IBroadcastRpcConnection must be resolvable when HostedAssetCache is
        // first requested or resolution throws.
        services.AddSingleton(sp => new HostedAssetCache(
            sp.GetRequiredService<IBroadcastRpcConnection>(),
            sp.GetRequiredService<ILogger<HostedAssetCache>>()));
        services.AddSingleton<HostedCacheDatabase>();
        services.AddSingleton<HostedWorkspaceMirror>();
        services.AddSingleton<HostedCaptureCoordinator>();
        // Capture coordinator, its gateway interface and its hosted service all resolve to one
        // instance.
        services.AddSingleton<IHostedCaptureGateway>(sp => sp.GetRequiredService<HostedCaptureCoordinator>());
        services.AddHostedService(sp => sp.GetRequiredService<HostedCaptureCoordinator>());
        services.AddSingleton<HostedManualWriteGateway>();
        services.AddSingleton<IHostedManualGateway>(sp => sp.GetRequiredService<HostedManualWriteGateway>());
        services.AddSingleton<HostedWorkspaceImporter>();
        services.AddSingleton<HostedWorkspaceExporter>();
        services.AddSingleton<DbCloudSyncService>();
        services.AddSingleton<CloudDbAutoBackupService>();
        services.AddHostedService(sp => sp.GetRequiredService<CloudDbAutoBackupService>());
        HostUtils.AddWebManager(services);
        
        // Options.DefaultName is the name IHttpClientFactory uses for CreateClient calls without a
        // name, so this configures the client unnamed consumers get.
        var commonHttpClient = services.AddHttpClient(Microsoft.Extensions.Options.Options.DefaultName, _ => { })
            .ConfigureHttpClient((_, client) =>
            {
                client.Timeout = TimeSpan.FromSeconds(30);
            });
        // A server certificate passes when it has no policy errors, or whatever its errors when
        // the request URI is loopback, so local endpoints with self-signed certificates are
        // accepted.
        commonHttpClient.ConfigurePrimaryHttpMessageHandler(_ => new HttpClientHandler
        { 
            ClientCertificateOptions = System.Net.Http.ClientCertificateOption.Manual, 
            ServerCertificateCustomValidationCallback = (request, _, _, errors) =>
                errors == System.Net.Security.SslPolicyErrors.None || request.RequestUri?.IsLoopback == true
        });
        HostUtils.AddCommunityDragonV2(services);
        
        // Style management services
        services.AddSingleton<StyleSetManager>();
        services.AddSingleton<StyleVariantManager>();
        // Transient, so each consumer gets its own serializer instance.
        services.AddTransient<IStyleVariantSerializer, StyleJsonSerializer>();
        services.AddSingleton<StyleCloudSyncService>();
        services.AddHostedService<DefaultStyleService>();

        MiviDex.Web.Services.StyleMigration.StyleMigrationServiceExtensions.AddStyleV2Provisioning(services);

        // The second argument is passed as null here.
        StyleExportServiceExtensions.AddStyleExportServices(services, null);
        
        services.AddSingleton<DefaultFileService>();
        services.AddHostedService<FileCleanupService>();
        services.AddSingleton<IAssetManager, AssetManagerService>();
        // The cast ties the hosted service to the IAssetManager singleton; if IAssetManager is
        // ever re-registered to another type, this cast throws InvalidCastException at startup.
        services.AddHostedService(sp => (AssetManagerService)sp.GetRequiredService<IAssetManager>());
        // The mode passed into AddHostServices reaches the game data source registration here.
        services.AddGameDataSource(mode);
        services.AddHostedService<IngameRuntimeModeService>();
        
        services.AddGameLib();
        services.AddSingleton<IngameController>();
        services.AddSingleton<ITelestratorAnchorTargetProvider, IngameTelestratorAnchorTargetProvider>();
        services.AddSingleton<IngameOverlayRegistry>();
        services.AddSingleton<IngameOverlayStateService>();
        services.AddSingleton<ChampionDetailController>();
        services.AddSingleton<IngameSerializationManager>();
        services.AddHostedService(sp => sp.GetRequiredService<IngameSerializationManager>());
        // Ingame state objects are transient, while storage and the champion cache below are
        // scoped, so transients resolved in one scope share the same storage and cache.
        services.AddTransient<IngameState>();
        services.AddTransient<IngameStateMocking>();
        services.AddScoped<IngameDataStorage>();
        services.AddScoped<GameChampionCache>();
        services.AddTransient<UniqueChampionData>();
        services.AddTransient<FrontendDamageGraphController>();
        services.AddTransient<FrontendDamageRecapController>();
        services.AddSingleton<LeagueUiVisibilityApplier>();
        services.AddHostedService<IngameStyleDependentServicesManager>();
        services.AddSingleton<ITwitchAuthService, TwitchAuthService>();
        services.AddSingleton<TwitchWebSocketService>();
        // The hosted registration forwards to the singleton so the running WebSocket loop is the
        // same object other services inject.
        services.AddHostedService<TwitchWebSocketService>(sp => sp.GetRequiredService<TwitchWebSocketService>());
        services.AddSingleton<ITwitchApiService, TwitchApiService>();

        return services;
    }
}
