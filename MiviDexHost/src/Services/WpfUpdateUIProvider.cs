/*
 * Creates, shows and hides the update window on the WPF UI thread; progress reports are ignored.
 */
using MiviDex.Host.Abstractions;
using MiviDex.Host.Views;
using MiviDex.Web.Config;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Windows;
using Velopack;

namespace MiviDex.Host.Services;

internal class WpfUpdateUIProvider : IUpdateUIProvider
{
    private readonly IServiceProvider _serviceProvider;
    private UpdateWindow? _updateWindow;

    public WpfUpdateUIProvider(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public Task ShowUpdateWindowAsync(UpdateManager manager,
        UpdateInfo info,
        IReadOnlyList<MiviDex.Host.Abstractions.UpdateReleaseNote> releaseNotes,
        CancellationToken ct)
    {
        // GetService yields null if AppConfig is not registered, and that null goes to the window
        // unchanged. The logger factory is required and throws when missing.
        var config = _serviceProvider.GetService<AppConfig>();
        var logger = _serviceProvider.GetRequiredService<ILoggerFactory>()
            .CreateLogger<UpdateWindow>();
        RunOnUiThread(() =>
        {
            _updateWindow = new UpdateWindow(manager, info, releaseNotes, config, logger);
            _updateWindow.Show();
        });
        // dispatcher.Invoke is synchronous, so the task completes once the window is shown, not
        // when it is closed.
        return Task.CompletedTask;
    }

    public void UpdateProgress(int percent) { }

    public Task HideUpdateWindowAsync(CancellationToken ct)
    {
        RunOnUiThread(() =>
        {
            _updateWindow?.Hide();
            _updateWindow = null;
        });
        return Task.CompletedTask;
    }

    private static void RunOnUiThread(Action action)
    {
        // With no WPF Application, for example when no UI is running, the action runs directly on
        // the caller's thread.
        var dispatcher = Application.Current?.Dispatcher;

        if (dispatcher is not null)
        {
            dispatcher.Invoke(action);
            return;
        }

        action();
    }
}
