using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.Hosting; // For IHostApplicationLifetime
using System;
using System.Linq; // For Enumerable.First()
using System.Collections.Generic; // For List<string>
using Microsoft.Extensions.DependencyInjection; // For GetRequiredService
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Services;

/// <summary>
/// Caches the first listening address after host start and raises OnWebServerReady for consumers
/// that subscribed earlier.
/// </summary>
public class WebServerInfoService
{
    private readonly IHost _host;
    private readonly ILogger<WebServerInfoService> _logger;
    private Uri? _cachedUri; // Store the primary listening URI

    public event Action? OnWebServerReady;

    public bool IsWebServerReady { get; set; } = false;

    public WebServerInfoService(IHost host, ILogger<WebServerInfoService> logger, IHostApplicationLifetime appLifetime)
    {
        _host = host;
        _logger = logger;
        // Register to the ApplicationStarted event
        appLifetime.ApplicationStarted.Register(OnApplicationStarted);
    }

    /// <summary>
    /// Runs once when the host signals started, which is after the server has bound its addresses,
    /// so the address feature is filled by then.
    /// </summary>
    private void OnApplicationStarted()
    {
        // This method is called by the IHostApplicationLifetime service when the web server has started
        FetchAndCacheListeningUri();
        _logger.LogInformation("Web Host started");
        // Subscribers run before IsWebServerReady becomes true, so a handler that reads it still
        // sees false; a handler that throws leaves the flag unset.
        OnWebServerReady?.Invoke();
        IsWebServerReady = true;
    }

    /// <summary>
    /// Gets the main listening URL of the web server.
    /// </summary>
    /// <returns>The primary listening URL string, or null if not available.</returns>
    public string? GetUrl()
    {
        // A URI is cached only after a successful parse, so null here means startup has not run
        // yet or no address could be parsed.
        if (string.IsNullOrEmpty(_cachedUri?.ToString()))
        {
            _logger.LogWarning("Web server URL is not available.");
            return null;
        }
        // Return the full base URL (scheme, host, port)
        return _cachedUri.ToString();
    }

    /// <summary>
    /// Gets the port number the web server is listening on.
    /// </summary>
    /// <returns>The port number, or 0 if not available.</returns>
    public int GetPort()
    {
        return _cachedUri?.Port ?? 0;
    }
    
    public string? GetHost()
    {
        // With no cached URI this falls back to the loopback address, while GetPort returns 0 in
        // the same case, so the pair is unusable until ready.
        return _cachedUri?.Host ?? "127.0.0.1";
    }

    private void FetchAndCacheListeningUri()
    {
        var server = _host.Services.GetRequiredService<IServer>();
        var addressesFeature = server.Features.Get<IServerAddressesFeature>();

        // No addresses leaves _cachedUri null, and GetUrl then returns null.
        if (addressesFeature == null || addressesFeature.Addresses.Count == 0)
        {
            _logger.LogWarning("Could not determine any web host listening addresses.");
            return;
        }
        
        _logger.LogDebug("WebHost URLs found: {Urls}", string.Join(", ", addressesFeature.Addresses));

        // Use the first address.
        var firstAddress = addressesFeature.Addresses.First();
        
        // Replace the "[::]" wildcard binding with localhost for client-side URI construction.
        var normalizedAddress = firstAddress.Replace("[::]", "localhost");

        if (Uri.TryCreate(normalizedAddress, UriKind.Absolute, out var listeningUri))
        {
            _cachedUri = listeningUri;
        }
        else
        {
            _logger.LogError("Failed to parse listening address into a valid URI: {Address}", normalizedAddress);
        }
    }
}
