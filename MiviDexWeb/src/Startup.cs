/*
 * Configures the web host: ConfigureServices registers controllers with custom model binders and
 * JSON settings, Swagger docs, an open CORS policy, an HTTP client, and the singleton and hosted
 * services for scenes, overlays, socket servers and RPC. Configure then builds the request
 * pipeline in order: an exception-translating wrapper, Swagger, CORS, routing, tier context,
 * authorization, WebSockets, and a gate that returns 503 for broadcast surface paths while the
 * runtime context disallows them. After that come the SPA branches, the custom-overlay middleware,
 * the /cache file server and the endpoints. The WebSocket endpoints under /ws mostly share
 * AcceptSocketConnection, which checks a static shutdown flag, the broadcast-surface state and the
 * request type before handing the socket to the matching server singleton.
 */
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using MiviDex.Common;
using MiviDex.Common.Api;
using MiviDex.Common.Api.Cinematics;
using MiviDex.Common.Api.Scene;
using MiviDex.Common.Config;
using MiviDex.Common.CustomOverlay;
using MiviDex.Common.Database;
using MiviDex.Common.Http.WS;
using MiviDex.Common.JsonConverters;
using MiviDex.Common.Runtime;
using MiviDex.Common.Style.Shared;
using MiviDex.Rpc;
using MiviDex.Rpc.Generated;
using MiviDex.Web.Config;
using MiviDex.Web.Extensions;
using MiviDex.Web.Filters;
using MiviDex.Web.Middleware;
using MiviDex.Web.ModelBinders;
using MiviDex.Web.Rpc;
using MiviDex.Web.Rpc.Generated;
using MiviDex.Web.Services;
using MiviDex.Web.Utils;
using MiviDex.Web.Websocket;
using MiviDex.Web.Websocket.Messages.UI;
using MiviDex.GameLib.Ingame.State;
using MiviDex.GameLib.Ingame.State.Serialization;
using MiviDex.GameLib.Replay;
using NordeTecIPC.LeagueBroadcast.Commands.Cinematics;
using NordeTecIPC.LeagueBroadcast.Commands;
using Farsight.BBObject;
using Farsight.Auth;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.OpenApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Primitives;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Swashbuckle.AspNetCore.SwaggerGen;
using Swashbuckle.AspNetCore.SwaggerUI;
using System.Drawing;
using Microsoft.AspNetCore.Cors.Infrastructure;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.ObjectPool;
using MiviDex.GameLib.Cinematics;

namespace MiviDex.Web
{

	public class Startup
	{
		/// <summary>
		/// Built from the process working directory, not from the host environment's content root,
		/// so whatever directory the process starts in decides where the SPA builds and the created
		/// folders live.
		/// </summary>
		private readonly string _contentRoot = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot");

		// This method gets called by the runtime. Use this method to add services to the container.
		public void ConfigureServices(IServiceCollection services)
		{
			// Runs first so the PhysicalFileProvider roots used in Configure already exist,
			// because PhysicalFileProvider throws when its root directory is missing.
			CreateFolderStructure();

			// Configure Kestrel to allow larger request bodies
			services.Configure<KestrelServerOptions>(options =>
			{
				// Applies to every request on the server, raising the body limit to int.MaxValue
				// bytes (about 2 GB).
				options.Limits.MaxRequestBodySize = int.MaxValue;
			});
			
			// Configure form options for large file uploads
			services.Configure<FormOptions>(options =>
			{
				// The form limits are raised together because a multipart upload fails on
				// whichever limit is lowest.
				options.MultipartBodyLengthLimit = long.MaxValue;
				options.ValueLengthLimit = int.MaxValue;
				options.MultipartHeadersLengthLimit = int.MaxValue;
				options.BufferBodyLengthLimit = long.MaxValue;
				// At int.MaxValue a buffered form body stays in memory up to that size instead of
				// spilling to a temporary file.
				options.MemoryBufferThreshold = int.MaxValue;
			});

			services.AddSingleton<ServerReadinessService>();
			// Resolving the already registered singleton makes the hosted service and the
			// injectable service the same instance; AddHostedService<ServerReadinessService>()
			// would create a second one.
			services.AddHostedService(sp => sp.GetRequiredService<ServerReadinessService>());

			var assembly = typeof(Startup).Assembly;
			var part = new AssemblyPart(assembly);
			
			// Add the SceneApi controller as an additional application part
			var sceneApiAssembly = typeof(SceneApiExtensions).Assembly;
			// Controllers defined in the scene API assembly are only discovered once this part is
			// added to the part manager below.
			var sceneApiPart = new AssemblyPart(sceneApiAssembly);

			services.AddControllers(options =>
			{
				// Add custom model binders
				options.ModelBinderProviders.Insert(0, new SetPhaseTypeModelBinderProvider());
				// Each Insert(0) goes to the front, so LaneModelBinderProvider ends up ahead of
				// SetPhaseTypeModelBinderProvider, and both run before the built-in providers.
				options.ModelBinderProviders.Insert(0, new LaneModelBinderProvider());
			})
			.AddFlatBuffers()
			.ConfigureApplicationPartManager(apm => {
				apm.ApplicationParts.Add(part);
				apm.ApplicationParts.Add(sceneApiPart);
			})
			.AddJsonOptions(options =>
			{
				// Lets NaN, Infinity and -Infinity be read and written as the strings "NaN",
				// "Infinity" and "-Infinity".
				options.JsonSerializerOptions.NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals;

				options.JsonSerializerOptions.WriteIndented = true;
				// Null-valued properties are left out of responses entirely rather than written as
				// null.
				options.JsonSerializerOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
				options.JsonSerializerOptions.IgnoreReadOnlyFields = true;

				options.JsonSerializerOptions.Converters.Add(new JsonColorConverter());
				options.JsonSerializerOptions.Converters.Add(new GuidJsonConverter());

				// These enum types are written as their numeric values.
				options.JsonSerializerOptions.Converters.Add(new JsonEnumToNumberConverter<WindowType>());
				options.JsonSerializerOptions.Converters.Add(new JsonEnumToNumberConverter<ContentAlign>());
				options.JsonSerializerOptions.Converters.Add(new JsonEnumToNumberConverter<AppTheme>());
				options.JsonSerializerOptions.Converters.Add(new JsonEnumToNumberConverter<PaymentInterval>());
				options.JsonSerializerOptions.Converters.Add(new JsonEnumToNumberConverter<DatabaseUpdateType>());
				options.JsonSerializerOptions.Converters.Add(new LogLevelToIntJsonConverter());
				options.JsonSerializerOptions.Converters.Add(new IngameStateSettingsWrapperJsonConverter());

				// Skip [Tier(...)]-decorated members the current tier doesn't see.
				options.JsonSerializerOptions.TypeInfoResolver = new TierAwareTypeInfoResolver();
			});

			services.AddEndpointsApiExplorer();
			
			services.AddTransient<SwaggerTierOperationFilter>();
			// Transient registrations let Swashbuckle resolve these filters, together with their
			// constructor dependencies, from the container.
			services.AddTransient<FlatBufferSwaggerOperationFilter>();

			services.AddSwaggerGen(c =>
			{
				c.SwaggerDoc("v1", new OpenApiInfo { Title = "League Broadcast Api Docs", Version = "v1" });

				// Documents Color as a pattern-constrained string with an example, instead of an
				// object listing the struct's members.
				c.MapType<Color>(() => new OpenApiSchema
				{
					Type = JsonSchemaType.String,
					Pattern = "/^(#?([a-f\\d]{3,4}|[a-f\\d]{6}|[a-f\\d]{8})|rgb\\((0|255|25[0-4]|2[0-4]\\d|1\\d\\d|0?\\d?\\d),(0|255|25[0-4]|2[0-4]\\d|1\\d\\d|0?\\d?\\d),(0|255|25[0-4]|2[0-4]\\d|1\\d\\d|0?\\d?\\d)\\)|rgba\\((0|255|25[0-4]|2[0-4]\\d|1\\d\\d|0?\\d?\\d),(0|255|25[0-4]|2[0-4]\\d|1\\d\\d|0?\\d?\\d),(0|255|25[0-4]|2[0-4]\\d|1\\d\\d|0?\\d?\\d),(0|0?\\.\\d|1(\\.0)?)\\)|hsl\\((0|360|35\\d|3[0-4]\\d|[12]\\d\\d|0?\\d?\\d),(0|100|\\d{1,2})%,(0|100|\\d{1,2})%\\)|hsla\\((0|360|35\\d|3[0-4]\\d|[12]\\d\\d|0?\\d?\\d),(0|100|\\d{1,2})%,(0|100|\\d{1,2})%,(0?\\.\\d|1(\\.0)?)\\))$/",
					Example = JsonValue.Create("#FF0000"),
				});
			});

			services.Configure<SwaggerGenOptions>(c =>
			{
				// Adds the tier filter through a descriptor with no extra arguments; Swashbuckle
				// creates the instance when it generates operations.
				c.OperationFilterDescriptors.Add(new FilterDescriptor { Type = typeof(SwaggerTierOperationFilter), Arguments = [] });
			});

			services.AddMvc(mvc =>
			{
				mvc.Conventions.Add(new ControllerNameAttributeConvention());
			});

			// Apply a CORS policy globally
			services.AddCors(options =>
			{
				// The policy name must match the UseCors("AllowAll") call in Configure, or no
				// policy is applied.
				options.AddPolicy("AllowAll",
						builder =>
						builder.AllowAnyOrigin()
							.AllowAnyMethod()
							.AllowAnyHeader());
			});

			// Certificates are verified normally; only loopback hosts (local game client) may present untrusted ones
			services.AddHttpClient(Options.DefaultName).ConfigurePrimaryHttpMessageHandler(() =>
			{
				// Primary handler for the default unnamed client, so every
				// IHttpClientFactory.CreateClient() call without a name gets this validation.
				return new HttpClientHandler()
				{
					ClientCertificateOptions = ClientCertificateOption.Manual,
					ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, cetChain, policyErrors) =>
					{
						return policyErrors == System.Net.Security.SslPolicyErrors.None
							|| (httpRequestMessage.RequestUri?.IsLoopback ?? false);
					}
				};
			});

			// Register LeagueReplayApi
			services.AddSingleton<LeagueReplayApi>();
			services.AddSingleton<PageRenderService>();

			// Register the API endpoints
			LeagueReplayApi.RegisterEndpoints(services);

			// Register mDNS host manager
			services.AddHostedService<MdnsHostManager>();
			services.AddSingleton<CustomOverlayManager>();

			// Register SceneApi with scene management capability
			var paths = new SceneLibraryPaths(ConfigUtils.SceneLibraryPath);

			// The factory runs on first resolution, not at registration. It seeds fonts, loads the
			// existing assets and then blocks until every scene is loaded, so consumers always
			// receive a fully loaded manager. An exception from scene loading propagates out of
			// that resolution.
			services.AddSingleton<SceneManager>(sp =>
			{
				var loggerFactory = sp.GetRequiredService<ILoggerFactory>();
				var manager = new SceneManager(paths, loggerFactory);
				CinematicFontDefaults.EnsureSeeded(paths.FontDirectory);
				manager.AssetManager.LoadExistingAssets();
				Task.Run(manager.LoadAllScenesAsync).GetAwaiter().GetResult();
				return manager;
			});

			services.AddSceneApi();

			services.AddSingleton<CustomOverlayPackageService>();
			services.AddSingleton<CustomOverlayCloudSyncService>();
			services.AddSingleton<CustomOverlayDevServerManager>();
			// Same single-instance pattern as the readiness service: one manager is both injected
			// and run as a hosted service.
			services.AddHostedService(sp => sp.GetRequiredService<CustomOverlayDevServerManager>());
			services.AddSingleton<CustomOverlayRoutingMiddleware>();
			services.AddSingleton<MiviDex.Web.Services.OverlayHealth.OverlayHealthService>();
			services.AddHostedService(sp => sp.GetRequiredService<MiviDex.Web.Services.OverlayHealth.OverlayHealthService>());

			services.AddHostedService<MiviDex.Web.Services.Advisories.AdvisorySignalBridge>();
			services.AddSingleton<AppStatusService>();

			services.AddSingleton<MiviDex.GameLib.Ingame.IngameHotkeyEventHandler>();
			services.AddSingleton<WebUISocketServer>();
			// The interface resolves to the same WebUISocketServer singleton, not to a separate
			// instance.
			services.AddSingleton<IWebComponentSocketServer>(sp=>sp.GetRequiredService<WebUISocketServer>());
			services.AddSingleton<PreGameSocketServer>();
			services.AddSingleton<PostGameSocketServer>();
			services.AddSingleton<InGameSocketServer>();
			services.AddHostedService<BroadcastSurfaceRuntimeService>();
			services.AddSingleton<MinionWebSocketServer>();
			services.AddSingleton<NordeTecMinionManager>();

			services.AddWebRpc("bb-leaguebroadcast-update", "leaguebroadcast", rpc =>
			{
				rpc.TrustSameHostOriginPeers = true;
				// Pairing tokens are persisted to a file in the config directory, so pairings
				// survive restarts.
				rpc.PairingTokenStorePath = Path.Combine(ConfigUtils.ConfigPath, "companion-pairings.json");
			});

			services.AddCinematicsHost();
			services.AddRemoteCasterHost();
			services.AddBrushRemoteHost();
			services.AddCompanionRpcHost();
			services.AddWebhookIntegration();
			services.AddHostedWorkspaceRpcHost();
			services.AddPerfDiagnostics();
			services.AddGlobalHotkeys();
		}

		// This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
		public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
		{
			if (env.IsDevelopment())
			{
				// The detailed exception page is shown only in the Development environment.
				app.UseDeveloperExceptionPage();
			}

			// Registered early so it wraps everything after it: a HostedManualWriteException
			// thrown anywhere later becomes a 503 with a JSON error body, while other exceptions
			// pass through unchanged.
			app.Use(async (ctx, next) =>
			{
				try
				{
					await next();
				}
				catch (HostedManualWriteException hme)
				{
					// Surface the translated message instead of an opaque 500.
					if (!ctx.Response.HasStarted)
					{
						// If the response has already started, the exception is swallowed and the
						// response ends as it is.
						ctx.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
						ctx.Response.ContentType = "application/json";
						await ctx.Response.WriteAsJsonAsync(new { error = HostedManualWriteException.TranslateMessage(hme) });
					}
				}
			});

			app.UseSwagger();
			app.UseSwaggerUI(c =>
			{
				c.SwaggerEndpoint("/swagger/v1/swagger.json", "League Broadcast v1");
			});

			app.UseCors("AllowAll");

			app.UseRouting();

			app.UseTierContext();

			app.UseAuthorization();

			app.UseWebSockets();

			// Resolves BroadcastRuntimeContext on every request. It sits before the SPA branches
			// so those branches cannot serve /pregame, /ingame or /postgame files while surfaces
			// are disallowed. /webui and /ws are not matched here, so the web UI stays reachable;
			// the socket endpoints run their own check.
			app.Use(async (context, next) =>
			{
				var runtimeContext = context.RequestServices.GetRequiredService<BroadcastRuntimeContext>();
				if (!runtimeContext.AllowsBroadcastSurfaces &&
					IsNormalBroadcastSurface(context.Request.Path))
				{
					context.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
					await context.Response.WriteAsync("Normal broadcast surfaces are unavailable in Inactive mode.");
					return;
				}

				await next();
			});

			// Map the frontends to their paths
			MapSpa(app, env, "/webui", "webui", "http://localhost:2010");
			MapSpa(app, env, "/pregame", "pregame", "http://localhost:2011");
			MapSpa(app, env, "/ingame", "ingame", "http://localhost:2012");
			MapSpa(app, env, "/postgame", "postgame", "http://localhost:2013");

			// Start the watcher, then place the custom-overlay middleware before the
			// cache file server.
			var overlayMiddleware = app.ApplicationServices.GetRequiredService<CustomOverlayRoutingMiddleware>();
			// The watcher starts once here. The singleton's InvokeAsync then receives the next
			// delegate on each request, so a single instance serves every request.
			overlayMiddleware.StartWatching();
			app.Use(next => ctx => overlayMiddleware.InvokeAsync(ctx, next));

			// Maps /cache to HostedDataPath with directory listings enabled; requests not found
			// there fall through to the endpoints.
			app.UseFileServer(new FileServerOptions
			{
				FileProvider = new PhysicalFileProvider(ConfigUtils.HostedDataPath),
				EnableDirectoryBrowsing = true,
				RequestPath = "/cache",
				StaticFileOptions =
				{
					// Team files use stable file names, so do not let clients cache them.
					OnPrepareResponse = SetMutableCacheHeaders
				}
			});

			// Configure endpoints
			app.UseEndpoints(endpoints =>
			{
				// Map controllers
				endpoints.MapControllers();

				var rpcRouter = app.ApplicationServices.GetRequiredService<RpcRouter>();
				// Dispatchers and lanes from both generated registration classes are added to the
				// same router singleton, once, when endpoints are built.
				MiviDex.Web.Rpc.Generated.GeneratedRpcRegistration.RegisterGeneratedDispatchers(rpcRouter);
				MiviDex.Web.Rpc.Generated.GeneratedRpcRegistration.RegisterGeneratedRpcLanes(rpcRouter);
				MiviDex.Rpc.Generated.GeneratedRpcRegistration.RegisterGeneratedRpcLanes(rpcRouter);

				// Configure WebSocket endpoints
				var webListenerRouteGroup = endpoints.MapGroup("/ws");

				// The UI socket skips the broadcast-surface requirement, so the web UI can connect
				// in inactive mode.
				webListenerRouteGroup.Map("/ui", context => AcceptSocketConnection<WebUISocketServer>(context));
				webListenerRouteGroup.Map("/pre", context => AcceptSocketConnection<PreGameSocketServer>(context, requireBroadcastSurfaces: true));
				webListenerRouteGroup.Map("/in", context => AcceptSocketConnection<InGameSocketServer>(context, requireBroadcastSurfaces: true));
				webListenerRouteGroup.Map("/post", async context =>
				{
					// CheckFeatureRequirement has already written a 403 when it returns false, so
					// the handler must stop here.
					if (!await CheckFeatureRequirement(context, Feature.PostGame))
						return;

					await AcceptSocketConnection<PostGameSocketServer>(context, requireBroadcastSurfaces: true);
				});

				webListenerRouteGroup.Map("/minion", async context =>
				{
					if (!await CheckFeatureRequirement(context, Feature.RemoteCasting))
						return;

					await AcceptSocketConnection<MinionWebSocketServer>(context);
				});
				webListenerRouteGroup.Map("/rpc", async context =>
				{
					// This route bypasses AcceptSocketConnection, so neither the shutdown flag nor
					// the broadcast-surface check applies to RPC sockets.
					var server = context.RequestServices.GetRequiredService<RpcWebSocketServer>();
					await server.AcceptAsync(context);
				});
			});

			// Register the UI notification message type.
			MiviDex.Common.Http.WS.WebsocketMessageCollection.RegisterMessageType<ApplicationNotificationCompletedMessage>();

			// Resolving both singletons here creates them at startup and links notifications to
			// the UI socket before any request arrives.
			var notificationRpcImpl = app.ApplicationServices.GetRequiredService<NotificationRpcImpl>();
			var uiSocket = app.ApplicationServices.GetRequiredService<WebUISocketServer>();
			notificationRpcImpl.AttachUiSocket(uiSocket);
		}

		/// <summary>
		/// Only responses under /cache/teams get no-store headers; for example, /cache/teams/a.png
		/// is never cached, while /cache/other/a.png keeps the default headers.
		/// </summary>
		private static void SetMutableCacheHeaders(StaticFileResponseContext context)
		{
			// StartsWithSegments matches whole segments, so /cache/teamsX is not treated as a team
			// file.
			if (!context.Context.Request.Path.StartsWithSegments("/cache/teams"))
				return;

			var headers = context.Context.Response.Headers;
			headers.CacheControl = "no-cache, no-store, must-revalidate";
			headers.Pragma = "no-cache";
			headers.Expires = "0";
		}

		/// <summary>
		/// Whole-segment checks: /ingame/x matches, while /ingamex and /webui do not.
		/// </summary>
		private static bool IsNormalBroadcastSurface(PathString path)
		{
			return path.StartsWithSegments("/pregame")
				|| path.StartsWithSegments("/ingame")
				|| path.StartsWithSegments("/postgame")
				|| path.StartsWithSegments("/custom");
		}

		private void MapSpa(IApplicationBuilder app, IWebHostEnvironment env, string path, string folder, string devServerUrl)
		{
			// Unlike the segment checks elsewhere, this is a plain string prefix, so /webuiX also
			// enters the /webui branch.
			app.MapWhen(context => context.Request.Path.HasValue && context.Request.Path.Value.StartsWith(path), builder =>
			{
				// Serve the static build output
				builder.UseDefaultFiles();
				builder.UseFileServer(new FileServerOptions
				{
					FileProvider = new PhysicalFileProvider(Path.Combine(_contentRoot, folder)),
					RequestPath = path
				});

				// Add routes for SPA
				builder.UseRouting();
				builder.UseEndpoints(endpoints =>
				{
					// Any route in the branch that no file matches serves the folder's index.html,
					// so a client-side route such as /ingame/a/b still loads the app.
					endpoints.MapFallbackToFile(Path.Combine(folder, "index.html"));
				});
			});
		}

		
		/// <summary>
		/// Directory.CreateDirectory does nothing for directories that already exist, so this is
		/// repeatable on every start.
		/// </summary>
		private void CreateFolderStructure()
		{
			Directory.CreateDirectory(_contentRoot);
			Directory.CreateDirectory(Path.Combine(_contentRoot, "webui"));
			Directory.CreateDirectory(Path.Combine(_contentRoot, "pregame"));
			Directory.CreateDirectory(Path.Combine(_contentRoot, "ingame"));
			Directory.CreateDirectory(Path.Combine(_contentRoot, "postgame"));
			Directory.CreateDirectory(Path.Combine(_contentRoot, "cache"));
			Directory.CreateDirectory(Path.Combine(_contentRoot, "custom"));
			Directory.CreateDirectory(ConfigUtils.HostedDataPath);
		}

		/// <summary>
		/// Writes the 403 response itself and returns false either when no IFeatureProvider is
		/// registered or when the current features lack the required one.
		/// </summary>
		private static async Task<bool> CheckFeatureRequirement(HttpContext context, Feature requiredFeature)
		{
			var featureProvider = context.RequestServices.GetService<IFeatureProvider>();

			if (featureProvider == null)
			{
				context.Response.StatusCode = (int)StatusCodes.Status403Forbidden;
				await context.Response.WriteAsync("Feature validation unavailable");
				return false;
			}

			if (!featureProvider.GetCurrentFeatures().Has(requiredFeature))
			{
				context.Response.StatusCode = (int)StatusCodes.Status403Forbidden;
				await context.Response.WriteAsync($"This endpoint requires the {requiredFeature} feature.");
				return false;
			}

			return true;
		}

		//Middleware
		private static volatile bool _rejectNewWebSocketConnections;

		// Makes AcceptSocketConnection reject every new WebSocket request from now on.
		public static void StopAcceptingWebSocketConnections()
		{
			// Marked volatile so request threads see the change without locking; sockets already
			// open are not closed by this flag.
			_rejectNewWebSocketConnections = true;
		}

		/// <summary>
		/// Checks run in a fixed order: the shutdown flag (503), then broadcast surfaces when
		/// required (503), then a non-WebSocket request (400), each returning with no body. Only
		/// after all three pass is the socket accepted and attached to the T singleton.
		/// </summary>
		private static async Task AcceptSocketConnection<T>(HttpContext context, bool requireBroadcastSurfaces = false) where T : IWebComponentSocketServer
        {
			// Reject new connections once shutdown of the socket servers was requested.
			if (_rejectNewWebSocketConnections)
			{
				context.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
				return;
			}

			if (requireBroadcastSurfaces)
			{
				var runtimeContext = context.RequestServices.GetRequiredService<BroadcastRuntimeContext>();
				if (!runtimeContext.AllowsBroadcastSurfaces)
				{
					context.Response.StatusCode = StatusCodes.Status503ServiceUnavailable;
					return;
				}
			}

			// A plain HTTP GET to /ws/ui, for example, is answered with 400 here.
			if (!context.WebSockets.IsWebSocketRequest)
			{
				context.Response.StatusCode = StatusCodes.Status400BadRequest;
				return;
			}

			var sp = context.RequestServices;
			var logger = sp.GetRequiredService<ILogger<Startup>>();
			// The IsEnabled check skips building the log call when debug logging is off.
			if (logger.IsEnabled(LogLevel.Debug))
			{
				logger.LogDebug("WebSocket request received from {Connection}", context.Connection.Id);
			}
			WebsocketConnection? connection = null;

			try
			{
				// Accept the WebSocket connection
				var websocket = await context.WebSockets.AcceptWebSocketAsync();
				var service = sp.GetRequiredService<T>();
				var loggerFactory = sp.GetRequiredService<ILoggerFactory>();

				// Create a new websocket connection
				connection = new WebsocketConnection(service, context.Connection.Id, websocket, loggerFactory.CreateLogger<WebsocketConnection>());


				// Add ws connection to service
				service.AddWebsocketConnection(connection);

				// Just keep task alive till websocket close
				await connection.ConnectionClosed();
			}
			catch (Exception ex)
			{
				// Failures are logged, not rethrown, so the request completes and cleanup still
				// runs.
				logger.LogWarning(ex, "Error in WebSocket connection handling for {Connection}", context.Connection.Id);
			}
			finally
			{
				// Proper cleanup in finally block
				if (connection != null)
				{
					try
					{
						// The connection is closed before it is disposed; errors during cleanup
						// are logged only at debug level.
						await connection.CloseAsync();
						connection.Dispose();
					}
					catch (Exception cleanupEx)
					{
						if (logger.IsEnabled(LogLevel.Debug))
						{
							logger.LogDebug(cleanupEx, "Error cleaning up WebSocket connection {Connection}", context.Connection.Id);
						}
					}
				}
			}
		}
	}
}
