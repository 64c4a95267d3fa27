/*
 * Shows one startup window at a time. A call while it is open brings it to the front; the first
 * call creates it and registers it with the window service. Closing it clears the reference, so
 * the next Show builds a new window.
 */
using MiviDex.Host.Abstractions;
using MiviDex.Host.Shell;
using MiviDex.Web.Services;

namespace MiviDex.Host.Services;

internal sealed class WpfStartupSplash : IStartupSplash
{
    private readonly IWindowService _windowService;
    private StartupWindow? _startupWindow;

    public WpfStartupSplash(IWindowService windowService)
    {
        _windowService = windowService;
    }

    public void Show()
    {
        if (_startupWindow != null)
        {
            _startupWindow.Show();
            _startupWindow.Activate();
            return;
        }

        _startupWindow = new StartupWindow();
        _startupWindow.Closed += OnStartupWindowClosed;
        _startupWindow.Show();
        _windowService.RegisterWindow(WindowType.Startup, _startupWindow);
    }

    private void OnStartupWindowClosed(object? sender, EventArgs e)
    {
        if (sender is StartupWindow closedWindow)
        {
            closedWindow.Closed -= OnStartupWindowClosed;
        }

        // Checks the reference so that a different window closing does not clear the current one.
        if (ReferenceEquals(sender, _startupWindow))
        {
            _startupWindow = null;
        }
    }
}
