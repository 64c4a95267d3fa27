/*
 * Connects host startup to the WPF main window. OnHostStartingAsync resolves MainWindow and
 * registers it with the window service under WindowType.Main. OnHostStartedAsync then shows and
 * activates it on the UI thread. If the starting hook has not run, _mainWindow stays null and the
 * started hook shows nothing. The stopping and error hooks do nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using MiviDex.Interface.Views.Windows;
using MiviDex.Host.Abstractions;
using MiviDex.Web.Services;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MiviDex.Interface.Services.WpfAbstractions;

internal class WpfAppLifecycleHooks : IAppLifecycleHooks
{
    private IServiceProvider _serviceProvider;
    private IWindowService _windowManager;
    private MainWindow? _mainWindow;

    public WpfAppLifecycleHooks(IServiceProvider serviceProvider, IWindowService windowManager)
    {
        _serviceProvider = serviceProvider;
        _windowManager = windowManager;
    }

    public Task OnHostStartingAsync(CancellationToken ct)
    {
        // Fails host startup with an exception when MainWindow cannot be resolved, rather than
        // continuing without a window.
        _mainWindow = _serviceProvider.GetService(typeof(MainWindow)) as MainWindow ?? throw new InvalidOperationException("Failed to get main window instance.");
        _windowManager.RegisterWindow(WindowType.Main, _mainWindow);
        return Task.CompletedTask;
    }

    public Task OnHostStartedAsync(CancellationToken ct)
    {
        App.RunOnMainThread(() =>
        {
            _mainWindow?.Show();
            _mainWindow?.Activate();
        });

        return Task.CompletedTask;
    }

    public Task OnHostStoppingAsync(CancellationToken ct)
    {
        return Task.CompletedTask;
    }

    public void OnInitializationError(Exception ex)
    {
    }
}
