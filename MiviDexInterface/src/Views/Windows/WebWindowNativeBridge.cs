using System.Runtime.InteropServices;
using System.Windows;

namespace MiviDex.Interface.Views.Windows;

/// <summary>
/// JS ↔ host control bridge for <see cref="WebWindow"/> (window chrome actions, hit regions,
/// overlay click-through toggling), exposed to the WebView2 page as a host object.
///
/// <para>
/// The class is late-bound (AutoDispatch) because WebView2's host object marshaling only
/// supports late-bound calls.
/// </para>
///
/// Methods are invoked from the WebView2 COM thread while WebWindow is a WPF window, so each
/// body marshals onto the window's Dispatcher via its public <c>Dispatcher.Invoke</c>.
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDispatch)]
[ComVisible(true)]
public sealed class WebWindowNativeBridge
{
    /// <summary>
    /// Each call blocks the WebView2 calling thread until the window's dispatcher runs the action.
    /// A call made while the dispatcher is busy waits for it, and an exception thrown on the UI
    /// thread is rethrown to the caller.
    /// </summary>
    private readonly WebWindow _window;

    public WebWindowNativeBridge(WebWindow window)
    {
        _window = window;
    }

    /// <summary>Calls WebWindow.Minimize() on the window's dispatcher.</summary>
    public void Minimize()
    {
        _window.Dispatcher.Invoke(() => _window.Minimize());
    }

    /// <summary>Calls WebWindow.Maximize() on the window's dispatcher.</summary>
    public void Maximize()
    {
        _window.Dispatcher.Invoke(() => _window.Maximize());
    }

    /// <summary>Closes the window via WPF's Window.Close.</summary>
    public void Close()
    {
        // The close action is a method group bound to this window instance. After it runs, later
        // calls from the page still dispatch against the closed window.
        _window.Dispatcher.Invoke(_window.Close);
    }

    /// <summary>Passes the current set of interactive region rects, pushed up from the web page, to the window.</summary>
    public void SetHitRegions(string regionsJson)
    {
        // The JSON string is passed through unparsed. WebWindow.UpdateHitRegions alone decides its
        // format and how malformed input is handled.
        _window.Dispatcher.Invoke(() => _window.UpdateHitRegions(regionsJson));
    }

    /// <summary>Enables or disables the window's overlay mode.</summary>
    public void SetOverlayMode(bool enabled)
    {
        _window.Dispatcher.Invoke(() => _window.SetOverlayMode(enabled));
    }

    /// <summary>Toggles whether the window treats a text input as active.</summary>
    public void SetTextInputActive(bool active)
    {
        _window.Dispatcher.Invoke(() => _window.SetTextInputActive(active));
    }
}
