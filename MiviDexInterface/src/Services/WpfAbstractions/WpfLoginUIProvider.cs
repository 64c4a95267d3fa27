/*
 * Drives the login window through the window service. It opens the Login web window, owned by the
 * WebView window when one is registered, and keeps a reference for navigation and closing.
 * IsLoginWindowOpen reflects only that reference: CloseLoginWindow clears it, but a window closed
 * some other way leaves it set.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MiviDex.Common.Abstractions;
using MiviDex.Interface.Views.Windows;
using MiviDex.Web.Services;
using Microsoft.Extensions.Logging;

namespace MiviDex.Interface.Services.WpfAbstractions;

internal class WpfLoginUIProvider : ILoginUIProvider
{
    private readonly IWindowService _windowManager;
    private readonly ILogger<WpfLoginUIProvider> _logger;

    private WebWindow? _loginWindow;

    public WpfLoginUIProvider(IWindowService windowManager, ILogger<WpfLoginUIProvider> logger)
    {
        _windowManager = windowManager;
        _logger = logger;
    }

    public bool IsLoginWindowOpen => _loginWindow != null;

    public Task ShowLoginWindowAsync(CancellationToken ct)
    {
        // OpenWindow returns the existing login window if one is tracked. A null result, or a
        // window that is not a WebWindow, becomes an exception.
        _loginWindow = _windowManager.OpenWindow(WindowType.Login, parentWindow: WindowType.WebView)
                       as WebWindow
                       ?? throw new InvalidOperationException("Failed to get login window instance.");

        return Task.CompletedTask;
    }

    public Task NavigateToPageAsync(string path, CancellationToken ct)
    {
        // Does nothing if the login window has not been opened.
        _loginWindow?.Navigate(path);
        return Task.CompletedTask;
    }

    public Task ShowLoginSuccessAsync(CancellationToken ct)
    {
        // NavigateToPageAsync completes synchronously, so the navigation has already been issued
        // even though the task is not awaited.
        NavigateToPageAsync("webui/login/success", ct);
        return Task.CompletedTask;
    }

    public void CloseLoginWindow()
    {
        // Closing on the UI thread also fires the window manager's Closed handler, which
        // unregisters the Login entry.
        App.RunOnMainThread(() =>
        {
            _loginWindow?.Close();
            _loginWindow = null;
        });
    }

    public void FocusLoginWindow()
    {
        _windowManager.FocusWindow(WindowType.Login);
    }
}
