using MiviDex.Common.Abstractions;
using MiviDex.Common.Window;
using MiviDex.Web;
using MiviDex.Web.Services;
using Microsoft.Extensions.Logging;

namespace MiviDex.Host.Services;

/// <summary>
/// Host implementation of ILoginUIProvider that uses IWindowService to open login windows.
/// </summary>
public class HostLoginUIProvider : ILoginUIProvider
{
    protected readonly ILogger<HostLoginUIProvider> _logger;
    private readonly IWindowService _windowService;
    private readonly string _loginBasePath;
    private readonly LocalWebEndpoint? _localEndpoint;
    private readonly TimeSpan _endpointReadyTimeout;
    private INavigatableWindow? _loginWindow;
    private static readonly TimeSpan DefaultEndpointReadyTimeout = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Creates the provider.
    /// </summary>
    /// <param name="logger">Logger.</param>
    /// <param name="windowService">Window service used to open/close the login window.</param>
    /// <param name="loginBasePath">Base page path for login.</param>
    /// <param name="localEndpoint">The local endpoint whose address the login window navigates against. When it
    /// has not been published, login pages are navigated against <see cref="WebAppGlobals.Port"/>.</param>
    /// <param name="endpointReadyTimeout">How long to wait for the local endpoint to become available if the login
    /// window is opened before it is published. Defaults to 30 seconds.</param>
    public HostLoginUIProvider(ILogger<HostLoginUIProvider> logger, IWindowService windowService,
        string loginBasePath, LocalWebEndpoint? localEndpoint = null, TimeSpan? endpointReadyTimeout = null)
    {
        _logger = logger;
        _windowService = windowService;
        _loginBasePath = loginBasePath;
        _localEndpoint = localEndpoint;
        _endpointReadyTimeout = endpointReadyTimeout ?? DefaultEndpointReadyTimeout;
    }

    /// <inheritdoc />
    public bool IsLoginWindowOpen => _loginWindow != null;

    /// <inheritdoc />
    public virtual async Task ShowLoginWindowAsync(CancellationToken ct)
    {
        // If already open, just focus it - don't re-navigate.
        if (_loginWindow != null)
        {
            // Focusing instead of reopening keeps the page the player is currently on.
            _logger.LogDebug("Login window already open; focusing without re-navigating.");
            _windowService.FocusWindow(WindowType.Login);
            return;
        }

        // Wait before creating the window so its first navigation has a bound port to target; this
        // can throw InvalidOperationException after the timeout.
        await WaitForLocalEndpointAsync(ct).ConfigureAwait(false);

        _logger.LogDebug("Opening login window at: {Path}", _loginBasePath);

        // Open the login window using the window service
        TrackLoginWindow(_windowService.OpenWebWindow(WindowType.Login, url: _loginBasePath));
    }

    /// <inheritdoc />
    public virtual async Task NavigateToPageAsync(string page, CancellationToken ct)
    {
        // Build full path
        var fullPath = _loginBasePath + "/" + page;

        if (_loginWindow != null)
        {
            // Window is open, navigate it
            _logger.LogDebug("Navigating login window to: {Path}", fullPath);
            _loginWindow.Navigate(BuildAbsoluteUrl(fullPath));
        }
        else
        {
            // Window not open - open it to the requested page
            _logger.LogWarning("Cannot navigate: login window not open. Opening new window for: {Path}", fullPath);
            await WaitForLocalEndpointAsync(ct).ConfigureAwait(false);
            TrackLoginWindow(_windowService.OpenWebWindow(WindowType.Login, url: fullPath));
        }
    }

    /// <summary>
    /// Tracks the login window and clears the local reference when the window is closed - e.g. if the player
    /// closes it manually - so that IsLoginWindowOpen stays accurate and we can re-show it later.
    /// </summary>
    private void TrackLoginWindow(INavigatableWindow window)
    {
        _loginWindow = window;

        // Windows that aren't WPF windows raise no Closed event here, so the reference stays set
        // until CloseLoginWindow clears it.
#if WINDOWS
        if (window is not System.Windows.Window wpfWindow) return;

        void Closed(object? sender, EventArgs e)
        {
            // Detach the handler first so the closure, and with it this provider, isn't kept alive
            // by a window that is already gone.
            wpfWindow.Closed -= Closed;

            // Only clear the field if it still points at this window; a newer login window may
            // have replaced it before this one finished closing.
            if (ReferenceEquals(_loginWindow, window))
            {
                _loginWindow = null;
            }
        }

        wpfWindow.Closed += Closed;
#endif
    }

    /// <inheritdoc />
    public Task ShowLoginSuccessAsync(CancellationToken ct)
    {
        return NavigateToPageAsync("success", ct);
    }

    /// <inheritdoc />
    public void CloseLoginWindow()
    {
        _logger.LogDebug("Closing login window.");
        _windowService.CloseWindow(WindowType.Login);
        // Cleared here because the window service closes by type and the Closed handler may not
        // run for non-WPF windows.
        _loginWindow = null;
    }

    /// <inheritdoc />
    public void FocusLoginWindow()
    {
        _logger.LogDebug("Focusing login window.");
        _windowService.FocusWindow(WindowType.Login);
    }

    /// <summary>
    /// Ensures the login window has a local endpoint to navigate against. If the local UI endpoint has not been
    /// published yet, waits for it before the login window is created.
    /// </summary>
    private async Task WaitForLocalEndpointAsync(CancellationToken ct)
    {
        // With no endpoint at all, or one already published, there is nothing to wait for and the
        // call returns straight away.
        if (_localEndpoint == null || _localEndpoint.BaseUri != null) return;

        _logger.LogInformation(
            "Local UI endpoint not published yet; waiting up to {Timeout}s before opening the login window.",
            _endpointReadyTimeout.TotalSeconds);

        try
        {
            // Cancellation through ct surfaces as OperationCanceledException and is not converted;
            // only the timeout becomes InvalidOperationException.
            await _localEndpoint.WhenReady.WaitAsync(_endpointReadyTimeout, ct).ConfigureAwait(false);
        }
        catch (TimeoutException)
        {
            throw new InvalidOperationException(
                $"The local UI endpoint did not become available within {_endpointReadyTimeout.TotalSeconds:0}s; cannot open the login window.");
        }
    }

    /// <summary>
    /// Builds an absolute URL targeting the port the local endpoint is bound to. Falls back to
    /// <see cref="WebAppGlobals.Port"/> when the endpoint has not been published.
    /// </summary>
    private string BuildAbsoluteUrl(string fullPath)
    {
        if (_localEndpoint?.BaseUri == null)
        {
            return $"http://localhost:{WebAppGlobals.Port}/{fullPath}";
        }

        return _localEndpoint.GetUri(fullPath).AbsoluteUri;
    }
}
