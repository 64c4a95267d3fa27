using System.Windows;
using Microsoft.Web.WebView2.Core;

namespace MiviDex.Host.Shell;

/// <summary>
/// Lets a page that fills a borderless window act as its title bar: the page's draggable regions
/// (CSS app-region: drag) move the window.
/// </summary>
public static class WebViewWindowChrome
{
    public static void Attach(Window window, CoreWebView2 webView, bool resizeable)
    {
        webView.Settings.IsNonClientRegionSupportEnabled = true;
        window.ResizeMode = resizeable ? ResizeMode.CanResize : ResizeMode.CanMinimize;
    }
}
