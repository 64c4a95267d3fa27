/*
 * Hosts a WebView2 control in a WPF window, creating its core on a caller-supplied environment.
 * Callers await InitializeAsync before using the returned CoreWebView2, and may call
 * ApplyWindowFeatures to size and place the window.
 */
using Microsoft.Web.WebView2.Core;
using System.Threading.Tasks;
using System.Windows;

namespace MiviDex.Interface.Views.Windows;

/// <summary>
/// A popup window hosting a CoreWebView2. Used to service
/// `window.open(...)` requests from the web app on the environment
/// passed in by the parent window.
/// </summary>
public partial class PopupHostWindow : Window
{
    public PopupHostWindow()
    {
        InitializeComponent();
    }

    public async Task<CoreWebView2> InitializeAsync(CoreWebView2Environment environment, string userAgent)
    {
        // Until this completes, WebView.CoreWebView2 cannot be configured, so every setting below
        // must follow the await.
        await WebView.EnsureCoreWebView2Async(environment);

        WebView.CoreWebView2.Settings.IsNonClientRegionSupportEnabled = true;
        WebView.CoreWebView2.Settings.IsStatusBarEnabled = false;
        WebView.CoreWebView2.Settings.UserAgent = userAgent;
        // Page script reaches PopupWindowBridge, which holds this window, under the name
        // "nativeWindow".
        WebView.CoreWebView2.AddHostObjectToScript("nativeWindow", new PopupWindowBridge(this));
        // Dispatcher.Invoke runs Close on the window's UI thread.
        WebView.CoreWebView2.WindowCloseRequested += (_, _) => Dispatcher.Invoke(Close);
        return WebView.CoreWebView2;
    }

    public void ApplyWindowFeatures(CoreWebView2WindowFeatures features)
    {
        if (features.HasSize)
        {
            Width  = features.Width;
            Height = features.Height;
        }

        if (features.HasPosition)
        {
            // Manual placement lets Left and Top take effect instead of the window's startup
            // location.
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = features.Left;
            Top  = features.Top;
        }
    }
}
