/*
 * Makes sure the WebView2 Runtime is present when the host starts. StartAsync asks
 * IsWebView2Installed first and returns at once if the runtime is found. Otherwise
 * InstallWebView2Async downloads the bootstrapper into the temp folder and hands it to
 * RunBootstrapperAsync. It then checks for the runtime again and deletes the downloaded file in a
 * finally block. Any failure during install is logged and rethrown to the host as an
 * InvalidOperationException that carries a manual-install hint. StopAsync has nothing to undo.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Web.WebView2.Core;

namespace MiviDex.Interface.Services;

/// <summary>
/// Hosted service that ensures WebView2 Runtime is installed before other services start.
/// </summary>
public class WebView2InstallerService : IHostedService
{
    /// <summary>
    /// Fixed download address; the response body is written to BootstrapperFileName inside the
    /// user's temp folder.
    /// </summary>
    private const string BootstrapperUrl = "https://go.microsoft.com/fwlink/p/?LinkId=2124703";
    /// <summary>
    /// Always the same name, so FileMode.Create overwrites any copy left from an earlier attempt.
    /// </summary>
    private const string BootstrapperFileName = "MicrosoftEdgeWebview2Setup.exe";
    private readonly ILogger<WebView2InstallerService> _logger;
    private readonly IHttpClientFactory _httpClientFactory;

    public WebView2InstallerService(
        ILogger<WebView2InstallerService> logger,
        IHttpClientFactory httpClientFactory)
    {
        _logger = logger;
        _httpClientFactory = httpClientFactory;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        // Check if WebView2 is already installed
        if (IsWebView2Installed())
        {
            _logger.LogInformation("WebView2 Runtime is already installed");
            return;
        }

        _logger.LogWarning("WebView2 Runtime is not installed. Attempting to install...");

        try
        {
            // Covers download, HTTP status, launch, cancellation and the final detection check, so
            // all of them end up in the catch below.
            await InstallWebView2Async(cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to install WebView2 Runtime. The application may not function correctly.");
            throw new InvalidOperationException(
                "WebView2 Runtime is required but could not be installed. Please install it manually from https://developer.microsoft.com/en-us/microsoft-edge/webview2/",
                ex);
        }
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Never throws. It returns true only for a non-empty version string, and treats every
    /// exception, including the not-found case, as "not installed" after a debug log.
    /// </summary>
    private bool IsWebView2Installed()
    {
        try
        {
            // CoreWebView2Environment.GetAvailableBrowserVersionString checks the registry
            // for the WebView2 Runtime installation
            var version = CoreWebView2Environment.GetAvailableBrowserVersionString();
            if (!string.IsNullOrEmpty(version))
            {
                _logger.LogDebug("WebView2 version detected: {Version}", version);
                return true;
            }
        }
        catch (WebView2RuntimeNotFoundException)
        {
            _logger.LogDebug("WebView2 Runtime not found (WebView2RuntimeNotFoundException)");
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Error checking WebView2 availability");
        }

        return false;
    }

    private async Task InstallWebView2Async(CancellationToken cancellationToken)
    {
        var tempPath = Path.Combine(Path.GetTempPath(), BootstrapperFileName);

        try
        {
            _logger.LogInformation("Downloading WebView2 Evergreen Bootstrapper...");

            using var httpClient = _httpClientFactory.CreateClient();
            // Set on this client instance only.
            httpClient.Timeout = TimeSpan.FromMinutes(5);

            // ResponseHeadersRead lets the body be streamed into the file instead of being
            // buffered in memory first.
            using var response = await httpClient.GetAsync(BootstrapperUrl, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            // A non-success status throws HttpRequestException here, before any file is created.
            response.EnsureSuccessStatusCode();

            await using var fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None);
            await response.Content.CopyToAsync(fileStream, cancellationToken);

            _logger.LogInformation("WebView2 Bootstrapper downloaded to {Path}", tempPath);

            // Run the bootstrapper
            await RunBootstrapperAsync(tempPath, cancellationToken);

            // Verify installation
            if (!IsWebView2Installed())
            {
                throw new InvalidOperationException("WebView2 installation completed but runtime is still not detected.");
            }

            _logger.LogInformation("WebView2 Runtime installed successfully");
        }
        finally
        {
            // Clean up temporary file
            try
            {
                // Runs on success and failure alike. A delete error is logged and swallowed so it
                // cannot replace the exception that is already propagating.
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to clean up bootstrapper file at {Path}", tempPath);
            }
        }
    }

    private async Task RunBootstrapperAsync(string bootstrapperPath, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Running WebView2 Bootstrapper...");

        // Verb "runas" only takes effect with UseShellExecute = true. The arguments ask the
        // bootstrapper for an unattended install.
        var startInfo = new System.Diagnostics.ProcessStartInfo
        {
            FileName = bootstrapperPath,
            Arguments = "/silent /install",
            UseShellExecute = true,
            Verb = "runas" // Request admin privileges for install
        };

        using var process = System.Diagnostics.Process.Start(startInfo)
            ?? throw new InvalidOperationException("Failed to start WebView2 Bootstrapper process.");

        // Cancellation stops the wait with an OperationCanceledException but does not kill the
        // bootstrapper process.
        await process.WaitForExitAsync(cancellationToken);

        if (process.ExitCode != 0)
        {
            _logger.LogWarning("WebView2 Bootstrapper exited with code {ExitCode}", process.ExitCode);
        }
    }
}
