using System.Windows;
using System.Windows.Interop;
using System.Windows.Shell;

namespace MiviDex.Host.Shell;

/// <summary>
/// Base of the app's borderless windows: the page draws the whole window, the shell keeps the
/// resize border along the edges. A window turns the resize border off through
/// <see cref="IsResizeHitTestEnabled"/>.
/// </summary>
public class ShellWindow : Window
{
    private const int WM_NCHITTEST = 0x0084;
    private const int HTCLIENT = 1;
    private const double ResizeBorder = 6;

    public ShellWindow()
    {
        WindowStyle = WindowStyle.None;
        WindowChrome.SetWindowChrome(this, new WindowChrome
        {
            CaptionHeight = 0,
            GlassFrameThickness = new Thickness(0),
            ResizeBorderThickness = new Thickness(ResizeBorder),
            UseAeroCaptionButtons = false
        });
    }

    /// <summary>
    /// Read on every hit test, so a change of the setting behind it takes effect at once.
    /// </summary>
    protected virtual bool IsResizeHitTestEnabled => true;

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        // Added after the chrome's own hook, so it is asked first.
        (PresentationSource.FromVisual(this) as HwndSource)?.AddHook(HitTestHook);
    }

    private IntPtr HitTestHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        // With resizing off, the edges answer as client area, so the chrome never offers a resize.
        if (msg == WM_NCHITTEST && !IsResizeHitTestEnabled)
        {
            handled = true;
            return HTCLIENT;
        }

        return IntPtr.Zero;
    }
}
