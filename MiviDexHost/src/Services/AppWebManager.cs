using MiviDex.Host.Abstractions;
using MiviDex.Web;
using MiviDex.Web.Utils.Events;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Transport.Sockets;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace MiviDex.Host.Services;

/// <summary>
/// Serves the web back end on Kestrel at <see cref="WebAppGlobals.Port"/> inside the program's own
/// host. The request pipeline is built by the configure callback (Startup.Configure) over the host's
/// service provider, so controllers, sockets and RPC services share the host's singletons. It is also
/// the host's <see cref="IServer"/>: its Features are those of the Kestrel server that listens.
/// </summary>
public sealed class AppWebManager : IHostedService, IServer, IAsyncDisposable
{
    private readonly IServiceProvider _services;
    private readonly Action<IApplicationBuilder, IWebHostEnvironment> _configure;
    private readonly ILoggerFactory _loggerFactory;
    private readonly ILogger<AppWebManager> _logger;
    private KestrelServer? _server;

    /// <summary>
    /// Raised once Kestrel listens; Url is the address the back end answers on.
    /// </summary>
    public event EventHandler<AppWebManagerStartedEventArgs>? Started;

    public AppWebManager(IServiceProvider services, Action<IApplicationBuilder, IWebHostEnvironment> configure)
    {
        _services = services;
        _configure = configure;
        _loggerFactory = services.GetRequiredService<ILoggerFactory>();
        _logger = _loggerFactory.CreateLogger<AppWebManager>();
    }

    public IFeatureCollection Features => _server?.Features ?? _noFeatures;
    private readonly FeatureCollection _noFeatures = new();

    public Task StartAsync(CancellationToken cancellationToken)
    {
        var app = new ApplicationBuilder(_services);
        _configure(app, _services.GetRequiredService<IWebHostEnvironment>());
        return StartAsync(new PipelineApplication(app.Build(), new DefaultHttpContextFactory(_services)), cancellationToken);
    }

    public async Task StartAsync<TContext>(IHttpApplication<TContext> application, CancellationToken cancellationToken) where TContext : notnull
    {
        while (true)
        {
            _server = CreateServer(WebAppGlobals.Port);
            try
            {
                await _server.StartAsync(application, cancellationToken);
                break;
            }
            catch (IOException ex) when (_services.GetService<IPortConflictHandler>() is { } conflictHandler)
            {
                // The port is taken: the host program settles on another one (and sets it), then we retry.
                _logger.LogWarning(ex, "Port {Port} is in use", WebAppGlobals.Port);
                _server.Dispose();
                WebAppGlobals.Port = await conflictHandler.ResolvePortConflictAsync(WebAppGlobals.Port);
            }
        }

        // Kestrel listens on every interface; the address announced is the local one.
        var url = $"http://localhost:{WebAppGlobals.Port}";
        _logger.LogInformation("Web back end listening on {Url}", url);
        Started?.Invoke(this, new AppWebManagerStartedEventArgs(url));
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        if (_server != null)
            await _server.StopAsync(cancellationToken);
    }

    public void Dispose() => _server?.Dispose();

    public ValueTask DisposeAsync()
    {
        Dispose();
        return ValueTask.CompletedTask;
    }

    private KestrelServer CreateServer(uint port)
    {
        // Startup's Configure<KestrelServerOptions> calls (request limits) apply to the options read here.
        var options = _services.GetRequiredService<IOptionsFactory<KestrelServerOptions>>().Create(Options.DefaultName);
        options.ApplicationServices = _services;
        options.ListenAnyIP((int)port);
        var transport = new SocketTransportFactory(Options.Create(new SocketTransportOptions()), _loggerFactory);
        return new KestrelServer(Options.Create(options), transport, _loggerFactory);
    }

    /// <summary>
    /// Hands each request Kestrel receives to the built pipeline, with request services from the host.
    /// </summary>
    private sealed class PipelineApplication(RequestDelegate pipeline, IHttpContextFactory contextFactory)
        : IHttpApplication<HttpContext>
    {
        public HttpContext CreateContext(IFeatureCollection contextFeatures) => contextFactory.Create(contextFeatures);

        public Task ProcessRequestAsync(HttpContext context) => pipeline(context);

        public void DisposeContext(HttpContext context, Exception? exception) => contextFactory.Dispose(context);
    }
}
