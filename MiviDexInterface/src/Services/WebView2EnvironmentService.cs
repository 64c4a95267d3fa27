/*
 * Creates one WebView2 environment for the whole app on first request and hands the same task to
 * every caller, with browser data kept in a Shared folder under the configured cache path.
 */
using MiviDex.Common.Config;
using Microsoft.Extensions.Logging;
using Microsoft.Web.WebView2.Core;

namespace MiviDex.Interface.Services;

public class WebView2EnvironmentService
{
    private readonly ILogger<WebView2EnvironmentService> _logger;
    private readonly Lazy<Task<CoreWebView2Environment>> _environment;

    public WebView2EnvironmentService(ILogger<WebView2EnvironmentService> logger)
    {
        _logger = logger;
        // Lazy defaults to thread-safe single execution, so concurrent first calls start only one
        // CreateAsync, and a failed creation is cached as a faulted task that every later call
        // receives.
        _environment = new Lazy<Task<CoreWebView2Environment>>(InitializeEnvironmentAsync);
    }

    public Task<CoreWebView2Environment> GetEnvironmentAsync()
    {
        return _environment.Value;
    }

    private async Task<CoreWebView2Environment> InitializeEnvironmentAsync()
    {
        _logger.LogInformation("Initializing shared WebView2 environment");

        string browserCachePath = Path.Combine(ConfigUtils.BrowserCachePath, "Shared");

        try
        {
            var environment = await CoreWebView2Environment.CreateAsync(
                browserExecutableFolder: null,
                userDataFolder: browserCachePath,
                options: null
            );

            _logger.LogInformation("WebView2 environment initialized successfully");
            return environment;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to initialize WebView2 environment");
            throw;
        }
    }
}
