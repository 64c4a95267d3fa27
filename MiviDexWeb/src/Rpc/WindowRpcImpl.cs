using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace MiviDex.Web.Rpc;

public class WindowRpcImpl : IWindowRpc
{
    private readonly ILogger<WindowRpcImpl> _logger;

    public WindowRpcImpl(ILogger<WindowRpcImpl> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Opens an http or https URL in the default browser, as /api/utils/openbrowser does; answers
    /// false for any other URL or when the browser cannot be started.
    /// </summary>
    public Task<bool> OpenInBrowser(string url)
    {
        if (!Uri.TryCreate(url, UriKind.Absolute, out var parsedUrl) ||
            (parsedUrl.Scheme != Uri.UriSchemeHttp && parsedUrl.Scheme != Uri.UriSchemeHttps))
        {
            return Task.FromResult(false);
        }

        try
        {
            Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
            return Task.FromResult(true);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to open browser for URL: {url}", url);
            return Task.FromResult(false);
        }
    }
}
