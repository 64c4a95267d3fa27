/*
 * Renders a web page to a PNG or JPEG byte array using one shared headless browser driven through
 * PuppeteerSharp. GetBrowserAsync creates that browser on first use, and again whenever it has
 * been closed. It launches the first browser executable that FindSystemBrowser finds, or downloads
 * Chromium when none is found. RenderPageAsync opens a fresh page on that browser for each call,
 * sizes the viewport, navigates, waits for the page's own ready flag and takes a viewport-sized
 * screenshot. DisposeAsync closes the shared browser and releases the lock.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using PuppeteerSharp;

namespace MiviDex.Web.Services;

public class PageRenderService : IAsyncDisposable
{
    private readonly ILogger<PageRenderService> _logger;
    /// <summary>
    /// Single-slot semaphore, so only one caller at a time can launch or replace the browser.
    /// </summary>
    private readonly SemaphoreSlim _browserLock;
    /// <summary>
    /// Null on Windows when the setting is absent, which leaves only the Edge and Chrome install
    /// paths as candidates.
    /// </summary>
    private readonly string? _configuredBrowserPath;
    private IBrowser? _browser;

    /// <summary>
    /// The setting "PageRender:BrowserPath" names the browser to drive; off Windows it defaults to
    /// Debian's /usr/bin/chromium.
    /// </summary>
    public PageRenderService(ILogger<PageRenderService> logger, IConfiguration? configuration = null)
    {
        _logger = logger;
        _browserLock = new SemaphoreSlim(1, 1);
        _configuredBrowserPath = configuration?["PageRender:BrowserPath"]
            ?? (OperatingSystem.IsWindows() ? null : "/usr/bin/chromium");
    }

    private async Task<IBrowser> GetBrowserAsync()
    {
        // Fast path without the lock, so later calls reuse the running browser cheaply.
        if (_browser is { IsClosed: false })
            return _browser;

        await _browserLock.WaitAsync();
        try
        {
            // Checked again after taking the lock, because another caller may have launched a
            // browser while this one waited; without this, two browsers could be started.
            if (_browser is { IsClosed: false })
                return _browser;

            // A browser that has closed is disposed before it is replaced.
            _browser?.Dispose();

            var systemBrowser = FindSystemBrowser(_configuredBrowserPath);
            if (systemBrowser != null)
            {
                _logger.LogInformation("Using system browser at: {Path}", systemBrowser);
                _browser = await Puppeteer.LaunchAsync(new LaunchOptions
                {
                    Headless = true,
                    ExecutablePath = systemBrowser,
                    Args = ["--no-sandbox", "--disable-gpu", "--disable-dev-shm-usage"]
                });
            }
            else
            {
                _logger.LogInformation("No system browser found, downloading Chromium...");
                var fetcher = new BrowserFetcher();
                await fetcher.DownloadAsync();

                // No ExecutablePath is given here, so the launch relies on the Chromium that was
                // just downloaded.
                _browser = await Puppeteer.LaunchAsync(new LaunchOptions
                {
                    Headless = true,
                    Args = ["--no-sandbox", "--disable-gpu", "--disable-dev-shm-usage"]
                });
            }

            return _browser;
        }
        finally
        {
            _browserLock.Release();
        }
    }

    private static string? FindSystemBrowser(string? configuredPath)
    {
        string[] candidates =
        [
            .. configuredPath is null ? Array.Empty<string>() : [configuredPath],
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Microsoft", "Edge", "Application", "msedge.exe"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Microsoft", "Edge", "Application", "msedge.exe"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Google", "Chrome", "Application", "chrome.exe"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Google", "Chrome", "Application", "chrome.exe")
        ];

        // The first existing path wins: the configured browser, then Edge, then Chrome.
        return candidates.FirstOrDefault(File.Exists);
    }

    public async Task<byte[]> RenderPageAsync(string url, int width, int height, string format, int timeoutMs)
    {
        var browser = await GetBrowserAsync();
        // Each render gets its own page, which is disposed when the method returns; the shared
        // browser stays open.
        await using var page = await browser.NewPageAsync();

        await page.SetViewportAsync(new ViewPortOptions
        {
            Width = width,
            Height = height,
            DeviceScaleFactor = 1
        });

        _logger.LogInformation("Rendering {Url} at {Width}x{Height}", url, width, height);

        // The navigation timeout is fixed at 30 s whatever timeoutMs says, and navigation failures
        // are not caught here, so they reach the caller.
        await page.GoToAsync(url, new NavigationOptions
        {
            WaitUntil = [WaitUntilNavigation.Networkidle2],
            Timeout = 30000
        });

        // Wait for the page to signal it's ready
        var effectiveTimeout = Math.Clamp(timeoutMs, 2000, 30000);
        try
        {
            // The page has to set window.__renderReady to true itself; the wait ends at that point
            // or when effectiveTimeout runs out. For example, timeoutMs 500 is raised to 2000 and
            // 60000 is cut to 30000.
            await page.WaitForExpressionAsync("window.__renderReady === true", new WaitForFunctionOptions
            {
                Timeout = effectiveTimeout
            });
            _logger.LogInformation("Page signaled render-ready for {Url}", url);
        }
        catch (WaitTaskTimeoutException)
        {
            // Page didn't signal ready within timeout — take the screenshot anyway
            _logger.LogWarning("Page did not signal render-ready within {Timeout}ms, proceeding with screenshot for {Url}", effectiveTimeout, url);
        }

        // Only "jpeg" (any case) gives a JPEG and anything else gives a PNG, but the background is
        // dropped only for an exact "png". For example, "webp" yields a PNG that keeps its
        // background.
        var screenshotOptions = new ScreenshotOptions
        {
            FullPage = false,
            Type = format.Equals("jpeg", StringComparison.OrdinalIgnoreCase)
                ? ScreenshotType.Jpeg
                : ScreenshotType.Png,
            OmitBackground = format.Equals("png", StringComparison.OrdinalIgnoreCase)
        };

        // Only set quality for JPEG (ignored for PNG)
        if (screenshotOptions.Type == ScreenshotType.Jpeg)
        {
            screenshotOptions.Quality = 90;
        }

        return await page.ScreenshotDataAsync(screenshotOptions);
    }

    /// <summary>
    /// Closes the browser before disposing it, then disposes the semaphore, so no render should
    /// still be running at this point.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (_browser != null)
        {
            await _browser.CloseAsync();
            _browser.Dispose();
        }
        _browserLock.Dispose();
        GC.SuppressFinalize(this);
    }
}
