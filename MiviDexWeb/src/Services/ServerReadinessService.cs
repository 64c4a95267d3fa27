using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services;

/// <summary>
///     Hosted service that verifies the Kestrel server is truly ready to serve requests
///     before signaling that the browser can be opened. This prevents the race condition
///     where the server isn't fully initialized when the browser navigates to the UI.
/// </summary>
public class ServerReadinessService : IHostedService
{
    private readonly IHostApplicationLifetime _appLifetime;
    private readonly HttpClient _httpClient;
    private readonly ILogger<ServerReadinessService> _logger;
    private readonly IServer _server;
    private const int MaxReadinessRetries = 10;
    private const int ReadinessRetryDelayMs = 100;
    private readonly TaskCompletionSource<bool> _serverReadyTcs = new();

    /// <summary>
    ///     Gets a task that completes when the server is verified to be fully ready.
    /// </summary>
    public Task ServerReady => _serverReadyTcs.Task;

    /// <summary>
    ///     Gets whether the server has been verified as ready.
    /// </summary>
    public bool IsReady => _serverReadyTcs.Task.IsCompletedSuccessfully;

    public ServerReadinessService(
        ILogger<ServerReadinessService> logger,
        IHostApplicationLifetime appLifetime,
        IServer server,
        System.Net.Http.IHttpClientFactory httpClientFactory)
    {
        _logger = logger;
        _appLifetime = appLifetime;
        _server = server;
        _httpClient = httpClientFactory.CreateClient();
        _httpClient.Timeout = TimeSpan.FromSeconds(5);
        // Readiness is checked only after ApplicationStarted fires, because StartAsync runs before
        // Kestrel has bound its addresses.
        _appLifetime.ApplicationStarted.Register(OnApplicationStarted);
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// async void because it runs as an ApplicationStarted callback, which cannot await; every path
    /// must end in CompleteReadiness or ServerReady never completes, so exceptions are caught here
    /// rather than escaping.
    /// </summary>
    private async void OnApplicationStarted()
    {
        _logger.LogInformation("Application started, verifying server readiness...");

        try
        {
            var addressesFeature = _server.Features.Get<IServerAddressesFeature>();
            // With no known address there is nothing to probe, so readiness is signalled at once
            // rather than left pending.
            if (addressesFeature == null || addressesFeature.Addresses.Count == 0)
            {
                _logger.LogWarning("No server addresses available, assuming ready");
                CompleteReadiness();
                return;
            }

            // Get the first server address (replace wildcards with localhost for reliable connection)
            var baseAddress = System.Linq.Enumerable
                .First(addressesFeature.Addresses)
                .Replace("[::]", "localhost")
                .Replace("+", "localhost");

            _logger.LogDebug("Checking server readiness at {Address}", baseAddress);

            // Test that we can connect to static files
            var staticFilesReady = await VerifyStaticFilesAvailableAsync(baseAddress);
            
            // Both branches signal readiness, so a failed check only changes the log level and
            // never blocks the browser.
            if (staticFilesReady)
            {
                _logger.LogInformation("Server is fully ready to serve static files");
                CompleteReadiness();
            }
            else
            {
                _logger.LogWarning("Server readiness check failed, but proceeding anyway");
                CompleteReadiness();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error during server readiness check, proceeding anyway");
            CompleteReadiness();
        }
    }

    private void CompleteReadiness()
    {
        // TrySetResult keeps a second call from throwing, though the event below is raised again
        // on each call.
        _serverReadyTcs.TrySetResult(true);
        OnServerFullyReady?.Invoke();
    }

    /// <summary>
    ///     Event raised when the server is fully ready.
    /// </summary>
    public event Action? OnServerFullyReady;

    private async Task<bool> VerifyStaticFilesAvailableAsync(string baseAddress)
    {
        // Either path returning a success status counts as ready; the second covers a default-file
        // mapping for the folder.
        var pathsToCheck = new[] { $"{baseAddress}/webui/index.html", $"{baseAddress}/webui/" };

        int retry = 0;
        // Worst case is 10 rounds of two requests plus 100 ms waits; with the 5-second client
        // timeout a hung server could hold readiness for roughly 100 seconds.
        while (retry < MaxReadinessRetries)
        {
            try
            {
                foreach (var path in pathsToCheck)
                {
                    var response = await _httpClient.GetAsync(path);
                    if (response.IsSuccessStatusCode)
                    {
                        _logger.LogDebug("Successfully verified static file at {Path}", path);
                        return true;
                    }
                }

                _logger.LogDebug("Static files not yet available, retry {Retry}/{Max}", retry + 1, MaxReadinessRetries);
                await Task.Delay(ReadinessRetryDelayMs);
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "Error checking static files, retry {Retry}/{Max}", retry + 1, MaxReadinessRetries);
                await Task.Delay(ReadinessRetryDelayMs);
            }
            retry++;
        }

        return false;
    }
}
