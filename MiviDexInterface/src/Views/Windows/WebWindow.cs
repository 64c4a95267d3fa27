using System.Runtime.InteropServices;
using System.Text.Json;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using MiviDex.Common.Constants;
using MiviDex.Common.Window;
using MiviDex.Host.Config;
using MiviDex.Host.Shell;
using MiviDex.Interface.Services;
using MiviDex.Interface.ViewModels.Windows;
using MiviDex.Web;
using Microsoft.Extensions.Logging;
using Microsoft.Web.WebView2.Wpf;

namespace MiviDex.Interface.Views.Windows;

/// <summary>
/// A window showing one page of the web UI (login, settings, editors, the live-game overlay) in
/// WebView2 on the app's shared browser environment. The page drives the window through
/// <see cref="WebWindowNativeBridge"/>, exposed to it as "nativeWindow". In overlay mode the
/// window stays on top and lets clicks through everywhere but the page's hit regions.
/// </summary>
public class WebWindow : ShellWindow, IAppWindow, INavigatableWindow
{
    private const int GWL_EXSTYLE = -20;
    private const int WS_EX_TRANSPARENT = 0x20;
    private const int WS_EX_LAYERED = 0x80000;
    private const int LWA_ALPHA = 0x2;

    private readonly WebView2 _webView = new();
    private readonly WebView2EnvironmentService _environmentService;
    private readonly MainWindowViewModel _appViewModel;
    private readonly WindowCache _windowCache;
    private readonly ILogger<WebWindow> _logger;
    private readonly DispatcherTimer _clickThroughTimer;
    private Task? _webViewReady;
    private List<Rect> _hitRegions = [];
    private bool _overlayMode;
    private bool _textInputActive;

    public WebWindowViewModel ViewModel { get; }

    public WebWindow(WebWindowViewModel viewModel, MainWindowViewModel appViewModel,
        WebView2EnvironmentService environmentService, WindowCache windowCache, ILogger<WebWindow> logger)
    {
        ViewModel = viewModel;
        _appViewModel = appViewModel;
        _environmentService = environmentService;
        _windowCache = windowCache;
        _logger = logger;
        Content = _webView;

        // In overlay mode the cursor is checked against the hit regions a few times a second.
        _clickThroughTimer = new DispatcherTimer(DispatcherPriority.Input, Dispatcher)
        {
            Interval = TimeSpan.FromMilliseconds(50)
        };
        _clickThroughTimer.Tick += (_, _) => UpdateClickThrough();

        Closing += (_, _) => _windowCache.Windows[ViewModel.WindowType] = WindowPlacementHelper.Capture(this);
        Closed += (_, _) =>
        {
            _clickThroughTimer.Stop();
            _webView.Dispose();
        };
    }

    protected override bool IsResizeHitTestEnabled => !_overlayMode;

    /// <summary>
    /// Shows the window where this kind of window was last closed (or at its default size,
    /// centred) and loads the page.
    /// </summary>
    public void Show(string url, string? title = null)
    {
        if (title != null)
        {
            Title = title;
        }

        var state = _windowCache.Windows.GetValueOrDefault(ViewModel.WindowType);
        if (state is null)
        {
            (Width, Height) = ViewModel.WindowType.GetDefaultSize();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
        else
        {
            WindowPlacementHelper.Apply(this, state);
        }

        Show();
        Navigate(url);
    }

    /// <summary>
    /// Takes an absolute address or a path on the local back end ("webui/login"); callable from any
    /// thread.
    /// </summary>
    public void Navigate(string url)
    {
        if (!Dispatcher.CheckAccess())
        {
            Dispatcher.InvokeAsync(() => Navigate(url));
            return;
        }

        var target = Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            ? url
            : $"http://localhost:{WebAppGlobals.Port}/{url.TrimStart('/')}";
        _webViewReady ??= InitializeWebViewAsync();
        _ = NavigateWhenReadyAsync(target);
    }

    private async Task NavigateWhenReadyAsync(string url)
    {
        try
        {
            await _webViewReady!;
            _logger.LogDebug("Navigating {WindowType} to {Url}", ViewModel.WindowType, url);
            _webView.CoreWebView2?.Navigate(url);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to navigate {WindowType} to {Url}", ViewModel.WindowType, url);
        }
    }

    private async Task InitializeWebViewAsync()
    {
        var environment = await _environmentService.GetEnvironmentAsync();
        await _webView.EnsureCoreWebView2Async(environment);

        var core = _webView.CoreWebView2;
        WebViewWindowChrome.Attach(this, core, true);
        core.Settings.UserAgent = _appViewModel.UserAgent;
        core.Settings.IsStatusBarEnabled = false;
        core.AddHostObjectToScript("nativeWindow", new WebWindowNativeBridge(this));
        // The event may arrive off the UI thread.
        core.WindowCloseRequested += (_, _) => Dispatcher.Invoke(Close);
    }

    bool IAppWindow.Close()
    {
        try
        {
            Dispatcher.Invoke(Close);
            return true;
        }
        catch
        {
            return false;
        }
    }

    public bool Minimize()
    {
        try
        {
            Dispatcher.Invoke(() => WindowState = WindowState.Minimized);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Toggles between maximized and normal; answers whether the window is maximized afterwards.
    /// </summary>
    public bool Maximize()
    {
        return Dispatcher.Invoke(() =>
        {
            WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            return WindowState == WindowState.Maximized;
        });
    }

    /// <summary>
    /// The page's interactive areas, a JSON array of rects in page pixels
    /// (<c>[{"x":0,"y":0,"width":100,"height":40}]</c>, as a DOMRect serializes). Input that does not
    /// read as such an array is logged and the previous regions are kept.
    /// </summary>
    public void UpdateHitRegions(string regionsJson)
    {
        try
        {
            using var document = JsonDocument.Parse(regionsJson);
            _hitRegions = document.RootElement.EnumerateArray()
                .Select(r => new Rect(r.GetProperty("x").GetDouble(), r.GetProperty("y").GetDouble(),
                    r.GetProperty("width").GetDouble(), r.GetProperty("height").GetDouble()))
                .ToList();
        }
        catch (Exception ex) when (ex is JsonException or InvalidOperationException or KeyNotFoundException or ArgumentException)
        {
            _logger.LogWarning(ex, "Ignoring malformed hit regions for {WindowType}", ViewModel.WindowType);
        }
    }

    /// <summary>
    /// Overlay mode keeps the window above the game and lets the cursor act on what lies beneath,
    /// except over the hit regions.
    /// </summary>
    public void SetOverlayMode(bool enabled)
    {
        _overlayMode = enabled;
        Topmost = enabled;
        _webView.DefaultBackgroundColor = enabled ? System.Drawing.Color.Transparent : System.Drawing.Color.White;

        var hwnd = new WindowInteropHelper(this).Handle;
        if (enabled)
        {
            if (hwnd != IntPtr.Zero)
            {
                // A layered window takes clicks through once it is also transparent; alpha 255 keeps
                // it fully drawn.
                SetWindowLongPtr(hwnd, GWL_EXSTYLE, GetWindowLongPtr(hwnd, GWL_EXSTYLE) | WS_EX_LAYERED);
                SetLayeredWindowAttributes(hwnd, 0, 255, LWA_ALPHA);
            }

            _clickThroughTimer.Start();
        }
        else
        {
            _clickThroughTimer.Stop();
            SetClickThrough(hwnd, false);
        }
    }

    /// <summary>
    /// While the page has a text field focused, the whole window takes input, so typing reaches it.
    /// </summary>
    public void SetTextInputActive(bool active)
    {
        _textInputActive = active;
        if (active && _overlayMode)
        {
            SetClickThrough(new WindowInteropHelper(this).Handle, false);
            Activate();
        }
    }

    private void UpdateClickThrough()
    {
        var hwnd = new WindowInteropHelper(this).Handle;
        if (hwnd == IntPtr.Zero || !GetCursorPos(out var cursor))
        {
            return;
        }

        var point = _webView.PointFromScreen(new Point(cursor.X, cursor.Y));
        var interactive = _textInputActive || _hitRegions.Any(region => region.Contains(point));
        SetClickThrough(hwnd, !interactive);
    }

    private static void SetClickThrough(IntPtr hwnd, bool clickThrough)
    {
        if (hwnd == IntPtr.Zero)
        {
            return;
        }

        var style = GetWindowLongPtr(hwnd, GWL_EXSTYLE);
        var updated = clickThrough ? style | WS_EX_TRANSPARENT : style & ~(nint)WS_EX_TRANSPARENT;
        if (updated != style)
        {
            SetWindowLongPtr(hwnd, GWL_EXSTYLE, updated);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct POINT
    {
        public int X;
        public int Y;
    }

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool GetCursorPos(out POINT point);

    [DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW")]
    private static extern nint GetWindowLongPtr(IntPtr hwnd, int index);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
    private static extern nint SetWindowLongPtr(IntPtr hwnd, int index, nint value);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool SetLayeredWindowAttributes(IntPtr hwnd, uint colorKey, byte alpha, uint flags);
}
